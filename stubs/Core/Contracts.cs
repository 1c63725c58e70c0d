// Stand-in for the Welririx framework (its assemblies are not in the repository): the user, the provider and the component contracts.
using System;

namespace Welririx.Core.Data
{
	/// <summary>
	/// The database a user works on.
	/// </summary>
	public interface IProvider
	{
		string PlatformVendor { get; }
		string ConnectionString { get; }
	}
}

namespace Welririx.Core.AccessControl
{
	using Welririx.Core.Data;

	/// <summary>
	/// The signed-in user.
	/// </summary>
	public interface IAccessUser
	{
		IProvider GetProvider();
		IProvider UsersDefaultProvider { get; }
		bool HasAccess(int accessRight);
		string UserName { get; }
	}
}

namespace Welririx.Core.Business
{
	/// <summary>
	/// A business component.
	/// </summary>
	public interface IComponent
	{
		object PrimaryKey { get; set; }
		Result LoadByKey();
	}
}
