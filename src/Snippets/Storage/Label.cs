/*
 * Maps a stored label row as an EntityObject whose setters report each change to the change
 * tracker. Snippets reach it through the many-to-many Snippet_Labels relationship.
 */
using System.Data.Entity.Core.Objects.DataClasses;

namespace Snippets.Storage {
    /// <summary>
    /// A label that snippets carry; its key is made when the label is created.
    /// </summary>
    [EdmEntityType(NamespaceName = "SnippetsModel", Name = "Label")]
    public class Label : EntityObject {
        private string _Key;
        private string _Name;

        public Label() {
            // The key is written to the field, so creating a label reports no change.
            _Key = ShortGuid.NewShortId();
        }

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        public string Key {
            get { return _Key; }
            set { ReportPropertyChanging("Key"); _Key = value; ReportPropertyChanged("Key"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string Name {
            get { return _Name; }
            set { ReportPropertyChanging("Name"); _Name = value; ReportPropertyChanged("Name"); }
        }
    }
}
