/*
 * Maps one stored key-value row as an EntityObject. Both setters report the change around the
 * field write.
 */
using System.Data.Entity.Core.Objects.DataClasses;

namespace Snippets.Storage {
    /// <summary>
    /// One stored setting: the SettingKey name and its text value.
    /// </summary>
    [EdmEntityType(NamespaceName = "SnippetsModel", Name = "Meta")]
    public class Meta : EntityObject {
        /// <summary>
        /// Unlike the other entities, no constructor fills this. Key stays null until it is set,
        /// and it must be set before saving, because the key column is not nullable.
        /// </summary>
        private string _Key;
        private string _Value;

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        public string Key {
            get { return _Key; }
            set { ReportPropertyChanging("Key"); _Key = value; ReportPropertyChanged("Key"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string Value {
            get { return _Value; }
            set { ReportPropertyChanging("Value"); _Value = value; ReportPropertyChanged("Value"); }
        }
    }
}
