/// <summary>
/// Delegate taking a base master and a master object and returning a string.
/// </summary>
public delegate string GetItemNameCallback(object baseMaster, object master);
