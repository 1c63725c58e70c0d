using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.MetaData
{
	/// <summary>
	/// A product family (METADATA.PRODUCTFAMILY): a named group of tables owned by WELRIRIX or by the agency; a child
	/// family's name is its parent's followed by "." and its own.
	/// </summary>
	[Serializable]
	public class ProductFamily : Component, IProductFamily
	{
		#region Constants
		private static readonly ComponentMap map = new ComponentMap("METADATA.PRODUCTFAMILY", "PRODFAMILYKEY", true, "ProductFamilyKey")
			.Text("Name", "NAME")
			.Text("Owner", "OWNER")
			.YesNo("IsEnhancementFamily", "ISENHANCEMENTFAMILY")
			.Text("SystemLicenseValue", "SYSTEMLICENSE")
			.Child("Tables", "Welririx.MetaData.TableCollection", "ProductFamily");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int ProductFamilyKey { get { return KeyValue; } set { KeyValue = value; } }
		public string Name { get { return GetText("Name"); } set { SetValue("Name", value); } }
		public string Owner { get { return GetText("Owner"); } set { SetValue("Owner", value); } }
		public bool IsEnhancementFamily { get { return GetBool("IsEnhancementFamily"); } set { SetBool("IsEnhancementFamily", value); } }
		/// <summary>The licence codes the family requires, separated by "|".</summary>
		public string SystemLicenseValue { get { return GetText("SystemLicenseValue"); } set { SetValue("SystemLicenseValue", value); } }
		public ITableCollection Tables { get { return GetChildren<ITableCollection>("Tables"); } }
		#endregion

		#region Methods
		/// <summary>
		/// Loads by Name (a family's names are unique), or else by key.
		/// </summary>
		public override Result Load()
		{
			return Name.Length == 0 ? LoadByKey() : LoadWhere("NAME = @p0", Name);
		}

		/// <summary>
		/// Loads the family by its key when one is set, else by its ID, the (qualified) Name.
		/// </summary>
		public Result LoadByID()
		{
			return ProductFamilyKey > 0 ? LoadByKey() : Load();
		}
		#endregion
	}
}
