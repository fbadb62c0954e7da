using System;

namespace Weltador.Cloud.ObjectModel
{
   /// <summary>
   /// Documents what WELTADOR Cloud functional activities must be assigned to the App Setup. 
   /// This attribute is repeatable, successive attributes are used across the entire App Solution. 
   /// 
   /// Used to construct a security model for the application according to 
   /// the Role and Activity system in WELTADOR Cloud. 
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
   public class ActivityAttribute : Attribute
   {

   }

   /// <summary>
   /// Documents client hardware features required by the app and sets implicit
	/// activities which will be included in the security role.
   /// This attribute is repeatable, successive attributes are used across the entire App Solution. 
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
   public class ClientFeatureAttribute : Attribute
   {
      /// <summary>
      /// Set only by the constructor. The documented value "Location" is not checked here.
      /// </summary>
      private readonly string mFeatureName;

      public string FeatureName { get { return mFeatureName; } }

		/// <summary>
		/// Accepted values: "Location".
		/// </summary>
      public ClientFeatureAttribute(string featureName)
      {
         mFeatureName = featureName;
      }
   }

   /// <summary>
   /// Defines a dependency an <see cref="EntityAttribute"/> has to another <see cref="EntityAttribute"/> through its view.
   /// This attribute is repeatable and repetitions identify multiple dependencies.
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
   public class EntityDependencyAttribute : Attribute
   {
      /// <summary>
      /// All values are fixed at construction and exposed read-only.
      /// </summary>
      private readonly string mReferencedEntity;
      private readonly string mOwnColumns;
      private readonly string mReferencedColumns;
      private readonly bool mIsDependentDetail;

      /// <summary>
      /// Identification by the name of the referenced entity.
      /// </summary>
      public string ReferencedEntity { get { return mReferencedEntity; } }
      /// <summary>
      /// CSV string of the columns of the entity, that refer to the referenced entity.
      /// </summary>
      public string OwnColumns { get { return mOwnColumns; } }
      /// <summary>
      /// CSV string of the columns of the referenced entity, that are referenced by the entity.
      /// If <c>null</c> the unserviced entity's primary key is the key, that is referenced.
      /// </summary>
      public string ReferencedColumns { get { return mReferencedColumns; } }
      /// <summary>
      /// Dependency of this entity into the referenced entity is as if entities are in a master-detail relationship.
      /// </summary>
      public bool IsDependentDetail { get { return mIsDependentDetail; } }

      /// <summary>
      /// A <see cref="Weltador.Fnd.Data.Typed.FndEntity">styped entity</see> dependency.
      /// </summary>
      /// <param name="referencedEntity">Identification by the name of the referenced entity.</param>
      /// <param name="ownColumns">CSV string of the columns of the entity, that refer to the referenced entity.</param>
      /// <param name="referencedColumns">CSV string of the columns of the referenced entity, that are referenced by the entity. If <c>null</c> the unserviced entity's primary key 
      /// is the key, that is referenced.</param>
      /// <param name="isDependentDetail">Dependency of this entity into the referenced entity is as if entities are in a master-detail relationship.</param>
      public EntityDependencyAttribute(string referencedEntity, string ownColumns, string referencedColumns, bool isDependentDetail)
      {
         // Column lists are stored exactly as given.
         this.mReferencedEntity = referencedEntity;
         this.mOwnColumns = ownColumns;
         this.mReferencedColumns = referencedColumns;
         this.mIsDependentDetail = isDependentDetail;
      }

      /// <summary>
      /// A dependency to any atrribute in a typed entity view.
      /// </summary>
      public EntityDependencyAttribute(Type referencedEntity, string[] ownColumns = null, string[] referencedColumns = null, bool isDependentDetail = false)
      {
         // Only the type's short Name is kept, so same-named types in different namespaces produce
         // the same reference.
         this.mReferencedEntity = referencedEntity.Name;
         this.mOwnColumns = ToCommaSeparatedString(ownColumns);
         this.mReferencedColumns = ToCommaSeparatedString(referencedColumns);
         this.mIsDependentDetail = isDependentDetail;
      }

      private string ToCommaSeparatedString(string[] values)
      {
         // Null or empty gives null, which ReferencedColumns treats as the primary key. Example: {
         // "A", "B" } gives "A,B", with no spaces or quoting.
         if (values == null || values.Length == 0)
            return null;

         return String.Join(",", values);
      }
   }
}
