/*
 * At Start, writes each configured default into its variable, going through the float, bool,
 * string and solution initializer arrays in that order. Solution entries with setNull clear their
 * variable to null instead of taking the default.
 */
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using NorreNix;

public class GenericVariableInitializer : MonoBehaviour
{
    public FloatVariableInitializer[] floatVariableInitializers;
    public BoolVariableInitializer[] boolVariableInitializers;
    public StringVariableInitializer[] stringVariableInitializers;
    public SolutionVariableInitializer[] solutionVariableInitializers;

    private void Start()
    {
        foreach (var variableInitializer in floatVariableInitializers)
            variableInitializer.variable.Value = variableInitializer.defaultValue;

        foreach (var variableInitializer in boolVariableInitializers)
            variableInitializer.variable.Value = variableInitializer.defaultValue;

        foreach (var variableInitializer in stringVariableInitializers)
            variableInitializer.variable.Value = variableInitializer.defaultValue;

        foreach (var variableInitializer in solutionVariableInitializers)
            variableInitializer.variable.Value = variableInitializer.setNull ? null : variableInitializer.defaultValue;
    }
}
