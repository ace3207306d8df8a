/// <summary>
/// Inspector data for one bonus offer: type, reward, texts, sprite and two packages.
/// </summary>
[System.Serializable]
public class BuyBonusOffer
{
	public BonusTypes BonusType;
	public RewardTypes RewardType;
	public LangElement Title;
	public LangElement Desc;
	public string SpriteName;
	public BonusPackageType BonusPackage1;
	public BonusPackageType BonusPackage2;
}
