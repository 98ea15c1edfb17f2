using System;

/// <summary>
/// One field edit of a FieldEditActionContainer.
/// </summary>
public class FieldEditAction
{
    public string Field { get; set; }

    public object Value { get; set; }

    public DateTime? Date { get; set; }
}
