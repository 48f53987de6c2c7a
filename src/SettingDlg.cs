/*
 * Keeps the settings popup's sliders and toggles in step with the values stored in LocalDB. On
 * show it resets both slider handles and loads the stored volumes, blur, shock and quality flags
 * into the controls. The change handlers write each edit to LocalDB, and the volume handlers also
 * apply it to AudioPlayer. On hide it saves both the audio settings and the rest of LocalDB.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingDlg : BasePopupUI {

	public Slider musicSlider;
	public Slider soundSlider;
	public Toggle blurToggle;
	public Toggle shockToggle;
	public Toggle highQualityToggle;
	public Toggle mediumQualityToggle;
	
	public RectTransform musicHandle;
	public RectTransform soundHandle;
	
	public override void show (System.Action showCompleteEvent = null) {
		base.show (showCompleteEvent);
		
		// Both handles get the music handle's anchored position with x forced to -9, so the sound
		// handle also takes the music handle's y.
		Vector2 pos = musicHandle.anchoredPosition;
		pos.x = -9f;
		musicHandle.anchoredPosition = pos;
		soundHandle.anchoredPosition = pos;

		init();
	}

	public override void hide (System.Action hideCompleteEvent = null) {
		base.hide (hideCompleteEvent);

		LocalDB.saveAudioSet();
		LocalDB.save();
	}
	
	public void onClick(GameObject obj) {
		switch(obj.name) {
		case "Btn-Close":
			hide();
			break;
		}
	}
	
	private void init() {
		musicSlider.value = LocalDB.musicVolume;
		soundSlider.value = LocalDB.soundVolume;
		
		blurToggle.isOn = LocalDB.blurState;
		shockToggle.isOn = LocalDB.shockState;
		// The two quality toggles are set as opposites from one stored flag, and
		// mediumQualityValueChange writes the inverse of its state into that same flag.
		highQualityToggle.isOn = LocalDB.isHightQuality();
		mediumQualityToggle.isOn = !LocalDB.isHightQuality();
	}
	
	public void musicValueChange(float value) {
		LocalDB.updateMusicVol(value);
		AudioPlayer.instance.setMusicVolume(value);
	}
	
	public void soundValueChange(float value) {
		LocalDB.updateSoundVol(value);
		AudioPlayer.instance.setSoundVolume(value);
	}
	
	public void blurValueChange(bool state) {
		LocalDB.updateBlurState(state);
	}
	
	public void shockValueChange(bool state) {
		LocalDB.updateShockState(state);
	}
	
	public void highQualityValueChange(bool state) {
		LocalDB.updateHighQuality(state);
	}

	public void mediumQualityValueChange(bool state) {
		LocalDB.updateHighQuality(!state);
	}
	
	public override void HideAnimationEnd ()
	{
		base.HideAnimationEnd ();
	}
}
