/*
 * Controls the pause menu. Enabling it freezes game time and shows the score bar and table
 * indicator in pause mode. Leaving through BackToGame hides the menu and resumes time. Buttons
 * that open another window pass true, so time stays frozen until that window resumes it.
 */
using UnityEngine;

public class InGameMenuController : MonoBehaviour 
{
	public GameObject OptionsMenu;
	public GameObject TotalScoreBar;
	public GameObject TableIndicator;
	public GameObject BtnOptions;
	public GameObject BtnRestartLvlPack;
	public GameObject BtnLevelSelector;
	public GameObject BtnBackToGame;
	public GameObject RestartPackWindow;
	
	void OnEnable()
	{
		TotalScoreBar.GetComponent<TotalScoreBar>().ShowInPauseMenu();
		TableIndicator.GetComponent<LvlIndicator>().ShowInPauseMenu();
		
		// Time.timeScale is global, so every time-scaled update and animation halts until
		// ResumeGame sets it back.
		Time.timeScale = 0;
	}

	public void ResumeGame()
	{
		Time.timeScale = 1;
	}

	public void ShowOptionsMenu()
	{
		TotalScoreBar.gameObject.SetActive(false);
		TableIndicator.gameObject.SetActive(false);
	}

	public void ShowBaseMenu()
	{
		TotalScoreBar.gameObject.SetActive(true);
		TableIndicator.gameObject.SetActive(true);
	}
	
	public void BackToGame(bool nextMenu = false)
	{
		TotalScoreBar.gameObject.SetActive(true);
		TableIndicator.gameObject.SetActive(true);
		this.gameObject.SetActive(false);
		
		if(!nextMenu)
			this.ResumeGame();
	}
	
	public void ExitToLevelSelector()
	{
		this.BackToGame(true);
		GameKeeper.Instance.Hud.ShowConfirmQuitMenu();
	}
	
	public void ShowRestartPackWindow()
	{
		this.BackToGame(true);
		RestartPackWindow.SetActive(true);
	}
	
	public void RestartLevelPack()
	{
		// Time scale is restored first because it persists across scenes and would otherwise leave
		// the restarted game frozen.
		ResumeGame();
		
		Tutorial.Instance.ClearGUI(false);
		Ixrarex.Instance.FinishedLevel(GameKeeper.Instance.GetCurrentLevel());
		
		//Reseting lvlPack score
		SessionData.Instance.CurrentLevelPack.Restart();
		
		//Save the game to disbar the trophy badge icon.
		SessionData.Instance.SaveGameState();
		
		SessionData.Instance.LoadScene = "Game";
	}
}
