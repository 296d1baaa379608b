using System;

namespace DotMAPI 
{
	/// <summary>
	/// A custom user property (as opposed to standard MAPI properties)
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class CustomPropAttribute : Attribute
	{
		/// <summary>
		/// Constructor for a custom property
		/// </summary>
        public CustomPropAttribute()
        {}            
	}
}
