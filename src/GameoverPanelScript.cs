/*
 * Fills the game-over panel: a heading for a win or a loss, checkpoints, coins and deaths as "x
 * N", and the play time as given.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameoverPanelScript : MonoBehaviour
{
	public Text ResultText;

	public Text CheckpointsText;

	public Text TimeText;

	public Text CoinsText;

	public Text DeathsText;

	public void InitGameoverPanel(int checkpoints, string playTime, int coins, int deaths, bool win)
	{
		ResultText.text = win ? "Level complete" : "Game over";
		CheckpointsText.text = "x " + checkpoints;
		TimeText.text = playTime;
		CoinsText.text = "x " + coins;
		DeathsText.text = "x " + deaths;
	}
}
