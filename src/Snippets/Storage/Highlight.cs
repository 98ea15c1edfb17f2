/*
 * Maps one stored highlight row as an EntityObject. Each setter wraps the field write in
 * ReportPropertyChanging and ReportPropertyChanged, using the property's own name, so the change
 * tracker sees it. A new instance starts with a fresh short key. Snippets link to a highlight
 * through the Snippet_Highlight relationship declared for the assembly.
 */
using System.Data.Entity.Core.Objects.DataClasses;

namespace Snippets.Storage {
    /// <summary>
    /// A syntax highlighting (a language) that snippets use; Config belongs to the code editor.
    /// </summary>
    [EdmEntityType(NamespaceName = "SnippetsModel", Name = "Highlight")]
    public class Highlight : EntityObject {
        private string _Key;
        private string _Name;
        private string _Config;
        private bool _IsDefault;
        private bool _IsHidden;

        public Highlight() {
            // The key is written to the field, not through Key, so building an instance raises no
            // change notification.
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

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string Config {
            get { return _Config; }
            set { ReportPropertyChanging("Config"); _Config = value; ReportPropertyChanged("Config"); }
        }

        /// <summary>
        /// IsDefault and IsHidden are non-nullable columns, so they are always stored, and they are
        /// false unless set.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public bool IsDefault {
            get { return _IsDefault; }
            set { ReportPropertyChanging("IsDefault"); _IsDefault = value; ReportPropertyChanged("IsDefault"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public bool IsHidden {
            get { return _IsHidden; }
            set { ReportPropertyChanging("IsHidden"); _IsHidden = value; ReportPropertyChanged("IsHidden"); }
        }
    }
}
