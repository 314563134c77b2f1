global using HM;

namespace HM
{
	/// <summary>
	/// Where the managers kept across scenes are found. Each manager puts itself here in its Awake; the toolbox
	/// itself is made on first use.
	/// </summary>
	public class Toolbox : HMSingleton<Toolbox>
	{
		public StatePersister statePersister;
		public SoundManagerController soundManager;
		public FacebookManager facebookManager;
		public TutorialManager tutorialManager;
		public PopupManager popupManager;
		public SceneSwitcher sceneSwitcher;
		public ParseManager parseManager;
		public SpecialOfferManager specialOfferManager;
		public MissionsManager missionsManager;
		public InAppManager inAppManager;
		public WordsDBManager wordsDBManager;
		public LevelsDBManager levelsDBManager;
	}
}
