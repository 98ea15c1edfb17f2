using System;
using System.Collections.Generic;

/// <summary>
/// The field edits of one queued change: which field, its new value and when it was changed.
/// </summary>
public class FieldEditActionContainer
{
    public FieldEditActionContainer()
    {
        Actions = new List<FieldEditAction>();
    }

    public FieldEditActionContainer(string field, object value, DateTime? date) : this()
    {
        Actions.Add(new FieldEditAction { Field = field, Value = value, Date = date });
    }

    public List<FieldEditAction> Actions { get; set; }
}
