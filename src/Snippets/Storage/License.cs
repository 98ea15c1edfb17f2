/*
 * Maps a stored licence row, with its key, name and text, as an EntityObject; each setter tells
 * the change tracker before and after the field write. A snippet points to at most one licence
 * through the Snippet_License relationship, while a licence may serve many snippets.
 */
using System.Data.Entity.Core.Objects.DataClasses;

namespace Snippets.Storage {
    /// <summary>
    /// A licence text that a snippet can be copied with.
    /// </summary>
    [EdmEntityType(NamespaceName = "SnippetsModel", Name = "License")]
    public class License : EntityObject {
        private string _Key;
        private string _Name;
        private string _Text;

        public License() {
            // A fresh short key for each new licence, written to the field directly so that no
            // change is reported.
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
        public string Text {
            get { return _Text; }
            set { ReportPropertyChanging("Text"); _Text = value; ReportPropertyChanged("Text"); }
        }
    }
}
