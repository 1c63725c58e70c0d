using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.MetaData
{
	/// <summary>
	/// An enumeration grouping (METADATA.ENUMGROUPING): a named list of values. The row with key 1 is "--None--".
	/// </summary>
	[Serializable]
	public class EnumerationGrouping : Component, IEnumerationGrouping
	{
		#region Constants
		/// <summary>The key of the "--None--" grouping.</summary>
		public const int NoneKey = 1;
		private static readonly ComponentMap map = new ComponentMap("METADATA.ENUMGROUPING", "ENUMGROUPINGKEY")
			.Text("Name", "NAME")
			.Text("CommonID", "COMMONID")
			.Text("Description", "DESCRIPTION")
			.Child("EnumerationItems", "Welririx.MetaData.EnumerationItemCollection", "EnumerationGrouping");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public string Name { get { return GetText("Name"); } set { SetValue("Name", value); } }
		public string CommonID { get { return GetText("CommonID"); } set { SetValue("CommonID", value); } }
		public string Description { get { return GetText("Description"); } set { SetValue("Description", value); } }
		public IEnumerationItemCollection EnumerationItems { get { return GetChildren<IEnumerationItemCollection>("EnumerationItems"); } }
		#endregion
	}

	/// <summary>
	/// One value of an enumeration grouping (METADATA.ENUMITEM).
	/// </summary>
	[Serializable]
	public class EnumerationItem : Component, IEnumerationItem
	{
		#region Constants
		private static readonly ComponentMap map = new ComponentMap("METADATA.ENUMITEM", "ENUMITEMKEY")
			.Text("CommonID", "COMMONID")
			.Text("EnumItemVal", "ENUMITEMVAL")
			.Text("Description", "DESCRIPTION")
			.Reference("EnumerationGrouping", "ENUMGROUPINGKEY", "Welririx.MetaData.EnumerationGrouping", Welririx.MetaData.EnumerationGrouping.NoneKey);
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public string CommonID { get { return GetText("CommonID"); } set { SetValue("CommonID", value); } }
		public string EnumItemVal { get { return GetText("EnumItemVal"); } set { SetValue("EnumItemVal", value); } }
		public string Description { get { return GetText("Description"); } set { SetValue("Description", value); } }
		public IEnumerationGrouping EnumerationGrouping { get { return GetReference<IEnumerationGrouping>("EnumerationGrouping"); } set { SetReference("EnumerationGrouping", value); } }
		#endregion
	}

	/// <summary>
	/// A system licence (METADATA.SYSTEMLICENSE) that tables and product families can require, by Code.
	/// </summary>
	[Serializable]
	public class SystemLicense : Component, ISystemLicense
	{
		#region Constants
		private static readonly ComponentMap map = new ComponentMap("METADATA.SYSTEMLICENSE", "SYSTEMLICENSEKEY")
			.Text("Code", "CODE")
			.Text("Description", "DESCRIPTION");
		#endregion

		#region Properties
		protected override ComponentMap Map { get { return map; } }

		public int Key { get { return KeyValue; } set { KeyValue = value; } }
		public string Code { get { return GetText("Code"); } set { SetValue("Code", value); } }
		public string Description { get { return GetText("Description"); } set { SetValue("Description", value); } }
		#endregion

		#region Methods
		/// <summary>
		/// Writes the licence of this Code (a licence is known by its code; the grid that edits it has no key).
		/// </summary>
		public override Result Update()
		{
			if (Key <= 0)
			{
				SystemLicense stored = new SystemLicense { UserInfo = UserInfo };
				stored.Code = Code;
				Result found = stored.Load();
				if (!found.IsSuccess)
					return found;
				Key = stored.Key;
			}
			return base.Update();
		}
		#endregion
	}
}
