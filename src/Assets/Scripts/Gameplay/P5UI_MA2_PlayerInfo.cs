// The in-game player panel: name, round, coins
public class P5UI_MA2_PlayerInfo : MBehaviour
{
	public UILabel nameLabel;
	public UILabel turnLabel;
	public UILabel coinLabel;
	public UISprite back;

	/// <summary>
	/// The texts are shown as given; the back fades in only on the first round.
	/// </summary>
	public void Setup(string playerName, string turnString, string coins, bool firstRound)
	{
		nameLabel.text = playerName;
		turnLabel.text = turnString;
		coinLabel.text = coins;
		SetActive(true);
		// the panel fades in at the first hand after entering the table
		if (firstRound)
			NguiUtil.FadeIn(back, 1);
	}
}
