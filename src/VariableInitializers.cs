using System;
using NorreNix;

/// <summary>
/// One variable and the value GenericVariableInitializer gives it at Start.
/// </summary>
[Serializable]
public class FloatVariableInitializer
{
    public FloatVariable variable;
    public float defaultValue;
}

[Serializable]
public class BoolVariableInitializer
{
    public BoolVariable variable;
    public bool defaultValue;
}

[Serializable]
public class StringVariableInitializer
{
    public StringVariable variable;
    public string defaultValue;
}

/// <summary>
/// With setNull the solution is cleared instead of set to defaultValue.
/// </summary>
[Serializable]
public class SolutionVariableInitializer
{
    public SolutionVariable variable;
    public Solution defaultValue;
    public bool setNull;
}
