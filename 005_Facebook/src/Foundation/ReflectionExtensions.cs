/*
 * Reflection helpers that test for and fetch attributes, and that read a member's type or set its
 * value, treating methods, properties and fields alike. Any member that is neither a method nor a
 * property is cast to FieldInfo. Other member kinds, such as events, therefore throw
 * InvalidCastException.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Foundation
{
	internal static class ReflectionExtensions
	{
		internal static bool HasAttribute<T>(this MemberInfo m) where T : Attribute
		{
			return Attribute.IsDefined(m, typeof(T));
		}

		internal static bool HasAttribute<T>(this Type m) where T : Attribute
		{
			return Attribute.IsDefined(m, typeof(T));
		}

		internal static T GetAttribute<T>(this MemberInfo m) where T : Attribute
		{
			// Inherited attributes are searched too; the first match is returned, or null if none
			// exists.
			return m.GetCustomAttributes(typeof(T), true).FirstOrDefault() as T;
		}

		internal static T GetAttribute<T>(this Type m) where T : Attribute
		{
			// For types, GetCustomAttribute throws AmbiguousMatchException when more than one
			// matching attribute is found.
			return (T)Attribute.GetCustomAttribute(m, typeof(T));
		}

		internal static Type GetMemberType(this MemberInfo member)
		{
			if (member is MethodInfo)
			{
				var method = (MethodInfo)member;
				// A method's type is its return type.
				return method.ReturnType;
			}

			if (member is PropertyInfo)
			{
				var prop = (PropertyInfo)member;
				return prop.PropertyType;
			}
			else
			{
				var field = (FieldInfo)member;
				return field.FieldType;
			}
		}

		internal static void SetMemberValue(this MemberInfo member, object instance, object value)
		{
			if (member is MethodInfo)
			{
				var method = (MethodInfo)member;

				// A method with parameters gets value as its only argument; a parameterless one is
				// invoked and value is dropped.
				if (method.GetParameters().Any())
				{
					method.Invoke(instance, new[] { value });
				}
				else
				{
					method.Invoke(instance, null);
				}
			}
			else if (member is PropertyInfo)
			{
				var prop = (PropertyInfo)member;
				prop.SetValue(instance, value, null);
			}
			else
			{
				var field = (FieldInfo)member;
				field.SetValue(instance, value);
			}
		}
	}
}
