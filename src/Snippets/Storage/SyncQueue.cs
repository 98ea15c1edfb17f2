/*
 * Maps one queued sync change as an Entity Framework entity. Each row records when the change
 * happened, the key and kind of the object it concerns, the action taken and an optional text
 * payload. Each setter reports the change around the field write so the context tracks edits. The
 * numeric ID is the entity key.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;

namespace Snippets.Storage {
    /// <summary>
    /// One queued change waiting for upload; the database numbers the rows in the order they are
    /// added.
    /// </summary>
    [EdmEntityType(NamespaceName = "SnippetsModel", Name = "SyncQueue")]
    public class SyncQueue : EntityObject {
        /// <summary>
        /// The fields back the mapped properties, and all of them except _Data are declared
        /// non-nullable in the mapping.
        /// </summary>
        private long _ID;
        private DateTime _Timestamp;
        private string _ObjectKey;
        /// <summary>
        /// ObjectType and Action are enum-typed scalar properties of the entity, held in the row
        /// with the rest of the change.
        /// </summary>
        private SyncItemType _ObjectType;
        private ChangeAction _Action;
        private string _Data;

        /// <summary>
        /// ID is the key of the row, so two queued changes must not share a value.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        public long ID {
            get { return _ID; }
            set { ReportPropertyChanging("ID"); _ID = value; ReportPropertyChanged("ID"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public DateTime Timestamp {
            get { return _Timestamp; }
            set { ReportPropertyChanging("Timestamp"); _Timestamp = value; ReportPropertyChanged("Timestamp"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public string ObjectKey {
            get { return _ObjectKey; }
            set { ReportPropertyChanging("ObjectKey"); _ObjectKey = value; ReportPropertyChanged("ObjectKey"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public SyncItemType ObjectType {
            get { return _ObjectType; }
            set { ReportPropertyChanging("ObjectType"); _ObjectType = value; ReportPropertyChanged("ObjectType"); }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public ChangeAction Action {
            get { return _Action; }
            set { ReportPropertyChanging("Action"); _Action = value; ReportPropertyChanged("Action"); }
        }

        /// <summary>
        /// Data is the only nullable column, so a queued change may carry no payload, while the
        /// key, type, action and time are always required.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string Data {
            get { return _Data; }
            set { ReportPropertyChanging("Data"); _Data = value; ReportPropertyChanged("Data"); }
        }
    }
}
