/// <summary>
/// Callback types: a parameterless trigger and a one-value callback of type T.
/// </summary>
public delegate void GenericTrigger();

public delegate void GenericCallback<T>(T value);
