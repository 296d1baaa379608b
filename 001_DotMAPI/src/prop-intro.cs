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

    /// <summary>
    /// Property Base Class with common code.
    /// </summary> 
    public class BaseProps
    {
        /// <summary>
        /// When you are using a property reference many times,
        /// passing in the constant is very slow because it does
        /// a lot of parameter validation. By calling this Init
        /// function first, you incur that cost only once. 
        /// Call BaseProp.Init(Session, typeof(class)); 
        /// Note: to initialize all, see AllProps.Init().
        /// </summary>
        public static void Init(Session session,Type type) 
        {
            // Loads the store's property list once up front, before any field is resolved, so the
            // per-field Init calls below do not each pay for it.
            session.OpenPropertyStore().GetPropList();
            // GetFields() returns only public fields, so private PB descriptors are not passed
            // here; only the public tags are handed to ItemProps.Init.
            System.Reflection.FieldInfo[] fi = type.GetFields(); 
            foreach(System.Reflection.FieldInfo fInfo in fi) 
            {
                // Each field is handed to ItemProps.Init one at a time; a type with no public
                // fields makes this loop do nothing.
                ItemProps.Init(session, fInfo);
            }
        }    
    }
}
