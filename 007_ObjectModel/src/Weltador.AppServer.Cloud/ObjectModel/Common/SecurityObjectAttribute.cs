using System;
using System.Collections.Generic;

namespace Weltador.Cloud.ObjectModel
{
	/// <summary>
	/// Attribute used to represent any security-related objects (currently 
	/// activities and methods).
	/// </summary>
	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
	public class SecurityObjectAttribute : Attribute, IComparable
	{
		string name;
		SecurityObjectType objectType;
		bool mandatory;
		string category;

		/// <summary>
		/// Name of the target object;
		/// Filled by target object.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// True if target object should be permanetly visible in Administration Application,
		/// false if target object should be visible only if the object is used;
		/// Filled by target object.
		/// </summary>
		public bool Mandatory
		{
			get { return mandatory; }
			set { mandatory = value; }
		}

		/// <summary>
		/// Type of target object;
		/// Filled by target object.
		/// </summary>
		public SecurityObjectType ObjectType
		{
			get { return objectType; }
			set { objectType = value; }
		}

		/// <summary>
		/// Displayed category name for this security object;
		/// Filled by target object.
		/// </summary>
		public string Category
		{
			get { return category; }
			set { category = value; }
		}


		/// <summary>
		/// In Cloud AS this property is no longer updated by server upon query and it can 
		/// thus no longer by used as it did prior to Cloud AS. We have the possibility to
		/// keep it in the object model to allow us to get the functionality back without 
		/// changing object model again. However, the functionality could also be moved to 
		/// yaml documentation. 
		/// </summary>
		public string GrantInfo { get; set; }


		/// <summary>
		/// By default an attribute covers every known version except UNKNOWN. Each instance gets
		/// its own array, and the setter stores the reference it is given.
		/// </summary>
		ApplicationVersion[] applicationVersions = new ApplicationVersion[] { ApplicationVersion.APPS75, ApplicationVersion.APPS8, ApplicationVersion.APPS9, ApplicationVersion.APPS10 };

		/// <summary>
		/// Application versions where this object is available. If value 
		/// is true for an application version on the ApplicationOptions
		/// object, then this object is available for that application
		/// version.
		/// Filled by target object.
		/// </summary>
		public ApplicationVersion[] ApplicationVersions
		{
			get { return applicationVersions; }
			set { applicationVersions = value; }
		}

		//
		// Constructors
		//

		public SecurityObjectAttribute( string name, SecurityObjectType objectType, bool mandatory )
		{
			this.name = name;
			this.objectType = objectType;
			this.mandatory = mandatory;
		}

		/// <summary>
		/// Only an exact SecurityObjectAttribute is compared; any other runtime type, a subclass
		/// included, ends in NotImplementedException.
		/// </summary>
		public int CompareTo( object obj )
		{
			if ( obj.GetType() == typeof( SecurityObjectAttribute ) )
			{
				var soaComparer = new SecurityObjectAttributeComparer();
				return soaComparer.Compare( this, obj as SecurityObjectAttribute );
			}
			throw new NotImplementedException();
		}

		internal class SecurityObjectAttributeComparer : System.Collections.Generic.IComparer<SecurityObjectAttribute>
		{
			/// <summary>
			/// Order: attributes without a category come first, sorted by name, then the rest by
			/// category and then name. Example: (no category, "B") &lt; ("A", "A") &lt; ("A", "B").
			/// </summary>
			public int Compare( SecurityObjectAttribute x, SecurityObjectAttribute y )
			{
				if ( String.IsNullOrEmpty( x.category ) )
				{
					return String.IsNullOrEmpty( y.category ) ? x.name.CompareTo( y.name ) : -1;
				}
				if ( String.IsNullOrEmpty( y.category ) ) return 1;
				// string.CompareTo compares by the current culture, so the order can change with
				// the culture.
				return x.category != y.category ? x.category.CompareTo( y.category ) : x.name.CompareTo( y.name );
			}
		}
	}

}
