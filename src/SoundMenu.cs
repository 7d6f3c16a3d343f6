/*
 * Runs a sound options panel that mirrors the saved music and sound volumes onto two toggles,
 * treating any volume above 0 as on. Toggle changes become a volume of 0 or 1 on both the audio
 * source and Player. Changes only mark the state dirty, and the state is saved once when the panel
 * is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundMenu : MonoBehaviour {
	public bool ShowReturnButton;
	public Toggle MusicBtn;
	public Toggle SoundBtn;
	
	public GameObject returnBtn;
	
	private bool 	_saveChanges = false;
	
	void Start () 
	{
	}
	
	void OnDisable()
	{
		// Saves once when the panel closes rather than on every toggle.
		if(_saveChanges)
			SessionData.Instance.SaveGameState();
		
		if(ShowReturnButton)
			returnBtn.gameObject.SetActive(false);
	}
	
	void OnEnable()
	{
		if(Player.MusicVolume > 0)
		{
			MusicBtn.isOn = true;
			// The toggle state and the ButtonAnim icon are set separately, so both must be updated
			// together.
			MusicBtn.gameObject.GetComponent<ButtonAnim>().ToggleButton(true);
		}
		else
		{
			MusicBtn.isOn = false;
			MusicBtn.gameObject.GetComponent<ButtonAnim>().ToggleButton(false);
		}
		if(Player.SoundVolume > 0)
		{
			SoundBtn.isOn = true;
			SoundBtn.gameObject.GetComponent<ButtonAnim>().ToggleButton(true);
		}
		else
		{
			SoundBtn.isOn = false;
			SoundBtn.gameObject.GetComponent<ButtonAnim>().ToggleButton(false);
		}
		
		if(ShowReturnButton)
			returnBtn.gameObject.SetActive(true);
	}
	
	public void MusicVolumeChanged(bool active)
	{
		float vol = 0;
		
		if(active)
			vol = 1;
		
		SoundController.Instance.GetMusicSource().volume = vol;
		Player.MusicVolume = vol;
		_saveChanges = true;
	}
	
	public void SoundVolumeChanged(bool active)
	{
		float vol = 0;

		if (active)
			vol = 1;

		SoundController.Instance.GetSoundSource().volume = vol;
		Player.SoundVolume = vol;
		_saveChanges = true;
	}

	public void PushButton()
	{
		UIHelper.PushAnim(1f, returnBtn);
	}
	
	public void StartMusic()
	{
		SoundController.Instance.GetMusicSource().Play();
	}
	
	public void StopMusic()
	{
		SoundController.Instance.GetMusicSource().Pause();
	}
	
	public void PlaySoundInLoop()
	{
		// Plays the test sound immediately and then every second until StopSoundInLoop cancels it.
		InvokeRepeating("_playTestSound", 0f, 1f);
	}
	
	public void StopSoundInLoop()
	{
		if(IsInvoking("_playTestSound"))
			CancelInvoke("_playTestSound");
	}
	
	private void _playTestSound()
	{
		SoundController.Instance.PlaySound(Sounds.MENU_BIG_BUTTON, 1f);
	}
}
