using System.Collections.Generic;
using Models;

/// <summary>
/// The client's copy of the server's data: the account, the user's state, the master data and
/// the versions last seen. A game reset destroys it with the rest, so a new one starts logged out.
/// </summary>
public class WebModelData : MonoSingleton<WebModelData>
{
	public UserAccount UserAccount { get; private set; } = new UserAccount();

	public UserInfos UserInfos { get; private set; } = new UserInfos();

	public MasterDataContainer MasterData { get; private set; } = new MasterDataContainer();

	public VersionInfo CurrentVersionInfo { get; private set; } = new VersionInfo();

	public MaintenanceInfo CurrentMaintenanceInfo { get; private set; } = new MaintenanceInfo();

	/// <summary>
	/// The support players offered for the quest being chosen.
	/// </summary>
	public List<UserFriendModel> CurrentSupports { get; set; } = new List<UserFriendModel>();

	public CurrentQuestModel CurrentQuestModel { get; private set; } = new CurrentQuestModel();

	/// <summary>
	/// The card or gadget chosen as the combine base, null outside the combine menus
	/// </summary>
	public IUserObject CurrentCombineBase { get; set; }

	/// <summary>
	/// The card or gadget chosen as the evolution base, null outside the evolution menus
	/// </summary>
	public IUserObject CurrentEvolutionBase { get; set; }
}
