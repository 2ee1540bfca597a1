/*
 * Base class for controllers run by reflection. Construction injects the marked properties, and
 * Execute checks the arguments against the method tagged ControllerHandler before invoking that
 * method with them.
 */
using System.Reflection;
using Jalvorix.MotionLibrary.Extensions;
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    internal abstract class Controller : IController
    {
        /// <summary>
        /// This runs before any derived constructor body, so subclasses can already use injected
        /// properties in their own constructors.
        /// </summary>
        public Controller()
        {
            DependencyInjectionExtensions.InjectProperties(this);
        }

        public void Execute(params object[] input)
        {
            ValidateInput(input);
            GetControllerHandler().Invoke(this, input);
        }

        private void ValidateInput(params object[] input)
        {
            var parameters = GetControllerHandler().GetParameters();

            // Optional parameters still count here, so every handler parameter needs an argument.
            if (input.Length != parameters.Length)
            {
                throw new UnityException(GetType().FullName +
                                         ": The number of parameters doesn't match. " + input.Length +
                                         " passed, but expected " + parameters.Length);
            }

            for (int i = 0; i < input.Length; i++)
            {
                // Types must match exactly: an instance of a subclass fails the check, and a null
                // argument throws on GetType.
                if (parameters[i].ParameterType != input[i].GetType())
                {
                    throw new UnityException(GetType().FullName + ": Parameter " + i + " should be of type " +
                                             parameters[i].ParameterType.FullName + " but instead is of type " +
                                             input[i].GetType().FullName);
                }
            }
        }

        private MethodInfo GetControllerHandler()
        {
            // Public and non-public instance methods are searched, and the first one carrying
            // ControllerHandler is used. Execute repeats this lookup twice per call, once to
            // validate and once to invoke.
            var methods = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (var methodInfo in methods)
            {
                var attributes = methodInfo.GetCustomAttributes(typeof(ControllerHandler), true);
                if (attributes.Length > 0)
                {
                    return methodInfo;
                }
            }

            throw new UnityException("Failed to find handler in class " + GetType());
        }
    }
}
