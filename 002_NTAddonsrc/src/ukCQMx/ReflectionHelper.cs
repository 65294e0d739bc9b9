namespace ukCQMx
{
	using System.Reflection;

	public static class ReflectionHelper
	{
		/// <summary>
		/// Sets a property or field of the object by its name, where the object has one of that name.
		/// </summary>
		public static void SetMember(object target, string name, object value)
		{
			if (target == null) return;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo property = target.GetType().GetProperty(name, flags);
			if (property != null && property.CanWrite)
			{
				property.SetValue(target, System.Convert.ChangeType(value, property.PropertyType), null);
				return;
			}
			FieldInfo field = target.GetType().GetField(name, flags);
			if (field != null) field.SetValue(target, System.Convert.ChangeType(value, field.FieldType));
		}
	}
}
