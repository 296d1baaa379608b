namespace STClient.Properties
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("STClient.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static System.Drawing.Icon ApplicationIcon
		{
			get
			{
				object obj = ResourceManager.GetObject("ApplicationIcon", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Icon Cancel_Follow
		{
			get
			{
				object obj = ResourceManager.GetObject("Cancel_Follow", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Bitmap Dropdown
		{
			get
			{
				object obj = ResourceManager.GetObject("Dropdown", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Dropdown_Focused
		{
			get
			{
				object obj = ResourceManager.GetObject("Dropdown_Focused", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Dropdown_Highlight
		{
			get
			{
				object obj = ResourceManager.GetObject("Dropdown_Highlight", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Dropdown_Selected
		{
			get
			{
				object obj = ResourceManager.GetObject("Dropdown_Selected", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Icon Follow
		{
			get
			{
				object obj = ResourceManager.GetObject("Follow", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Bitmap Left_Nav_background
		{
			get
			{
				object obj = ResourceManager.GetObject("Left_Nav_background", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Magnifier
		{
			get
			{
				object obj = ResourceManager.GetObject("Magnifier", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Magnifier_Focused
		{
			get
			{
				object obj = ResourceManager.GetObject("Magnifier_Focused", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Magnifier_Highlight
		{
			get
			{
				object obj = ResourceManager.GetObject("Magnifier_Highlight", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Magnifier_Highlight2
		{
			get
			{
				object obj = ResourceManager.GetObject("Magnifier_Highlight2", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Magnifier_Select
		{
			get
			{
				object obj = ResourceManager.GetObject("Magnifier_Select", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Icon Mail
		{
			get
			{
				object obj = ResourceManager.GetObject("Mail", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Bitmap Multi
		{
			get
			{
				object obj = ResourceManager.GetObject("Multi", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Multi_Focused
		{
			get
			{
				object obj = ResourceManager.GetObject("Multi_Focused", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Multi_Highlight
		{
			get
			{
				object obj = ResourceManager.GetObject("Multi_Highlight", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Multi_Highlight2
		{
			get
			{
				object obj = ResourceManager.GetObject("Multi_Highlight2", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Multi_Select
		{
			get
			{
				object obj = ResourceManager.GetObject("Multi_Select", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Icon Peek
		{
			get
			{
				object obj = ResourceManager.GetObject("Peek", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Icon Recommend
		{
			get
			{
				object obj = ResourceManager.GetObject("Recommend", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Icon Search
		{
			get
			{
				object obj = ResourceManager.GetObject("Search", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Bitmap Split
		{
			get
			{
				object obj = ResourceManager.GetObject("Split", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Split_Focused
		{
			get
			{
				object obj = ResourceManager.GetObject("Split_Focused", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Split_Highlight
		{
			get
			{
				object obj = ResourceManager.GetObject("Split_Highlight", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Split_Highlight2
		{
			get
			{
				object obj = ResourceManager.GetObject("Split_Highlight2", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap Split_Select
		{
			get
			{
				object obj = ResourceManager.GetObject("Split_Select", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap STDefault
		{
			get
			{
				object obj = ResourceManager.GetObject("STDefault", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Icon Tdown
		{
			get
			{
				object obj = ResourceManager.GetObject("Tdown", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Icon ThumbsD
		{
			get
			{
				object obj = ResourceManager.GetObject("ThumbsD", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Icon ThumbsU
		{
			get
			{
				object obj = ResourceManager.GetObject("ThumbsU", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}

		internal static System.Drawing.Icon Tup
		{
			get
			{
				object obj = ResourceManager.GetObject("Tup", resourceCulture);
				return ((System.Drawing.Icon)(obj));
			}
		}
	}
}
