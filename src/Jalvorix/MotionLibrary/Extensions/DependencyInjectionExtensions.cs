/*
 * Fills an object's properties marked with the MotionLibraryInject attribute, using the value
 * DependencyInitializer returns for each property's declared type. InjectProperties reflects over
 * the instance's runtime type, keeps only the attributed properties, and sets each one in turn.
 */
using System.Collections.Generic;
using System.Reflection;
using Jalvorix.MotionLibrary.UnityAPI;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;


namespace Jalvorix.MotionLibrary.Extensions {
	internal static class DependencyInjectionExtensions {

		public static void InjectProperties(this object instance) {
			foreach (PropertyInfo prop in GetInjectProperties(instance)) {
				prop.SetValue(instance, DependencyInitializer.Get(prop.PropertyType));
			}
		}

		private static PropertyInfo[] GetInjectProperties(object instance) {
			List<PropertyInfo> properties = new List<PropertyInfo>();
			// Public, non-public, instance and static properties are all scanned, so a private or
			// static property marked for injection is set as well.
			foreach (PropertyInfo prop in instance.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static)) {
				if (IsPropertyInjectable(prop)) properties.Add(prop);
			}

			return properties.ToArray();
		}

		private static bool IsPropertyInjectable(PropertyInfo property) {
			return property.GetCustomAttributes(typeof(MotionLibraryInject), true).Length != 0;
		}
		
	}
}
