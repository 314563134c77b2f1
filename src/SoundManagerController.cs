using UnityEngine;

/// <summary>
/// Plays the game's music and sounds on its own audio sources: music only while StatePersister.MusicEnabled,
/// sounds only while StatePersister.SoundEnabled. One music plays at a time, looping. This object persists across
/// scenes, and it registers itself as the shared instance through Toolbox.
/// </summary>
public class SoundManagerController : MonoBehaviour
{
	enum Music { None, StartScreen, MainGame, DailyGame }

	const float kBonePitchStep = 0.05f;

	[Header("Music")]
	public AudioClip startScreenMusic;
	public AudioClip mainGameMusic;
	public AudioClip dailyGameMusic;

	[Header("Bones")]
	public AudioClip boneUpSound;
	public AudioClip boneDownSound;
	public AudioClip boneRotateSound;
	public AudioClip boneFreezeSound;
	public AudioClip boneDefreezeSound;
	public AudioClip boneUnderIceSound;
	public AudioClip boneBombSound;
	public AudioClip boneBombTickSound;

	[Header("Game")]
	public AudioClip wordSolvedSound;
	public AudioClip lightingSound;
	public AudioClip usingHintSound;
	public AudioClip leafStartSound;
	public AudioClip leafStopSound;
	public AudioClip potionDropStartSound;
	public AudioClip potionDropSound;
	public AudioClip winScreenSound;
	public AudioClip newLevelUnlockedSound;
	public AudioClip slidingBookSound;
	public AudioClip boxOpenedSound;

	[Header("Interface")]
	public AudioClip buttonSound;
	public AudioClip popupSound;
	public AudioClip logoSound;
	public AudioClip newHintsSound;
	public AudioClip missionInSound;
	public AudioClip missionOutSound;
	public AudioClip rouletteStartSound;
	public AudioClip rouletteTickSound;
	public AudioClip rouletteStopSound;

	AudioSource _musicSource;
	AudioSource _soundSource;
	AudioSource _boneSource;
	AudioSource _tickSource;
	Music _currentMusic;
	float _dailyMusicStartTime;
	float _bonePitch = 1f;

	/// <summary>
	/// Seconds since the daily puzzle music started.
	/// </summary>
	public float TimePlayedDailyMusic { get { return Time.time - _dailyMusicStartTime; } }

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Toolbox.Instance.soundManager = this;
		_musicSource = gameObject.AddComponent<AudioSource>();
		_musicSource.loop = true;
		_soundSource = gameObject.AddComponent<AudioSource>();
		_boneSource = gameObject.AddComponent<AudioSource>();
		_tickSource = gameObject.AddComponent<AudioSource>();
	}

	#region Music
	public void PlayStartScreenMusic()
	{
		SwitchMusic(Music.StartScreen, startScreenMusic);
	}

	public void PlayMainGameMusic()
	{
		SwitchMusic(Music.MainGame, mainGameMusic);
	}

	public void PlayDailyGameMusic()
	{
		SwitchMusic(Music.DailyGame, dailyGameMusic);
	}

	/// <summary>
	/// Starts the current music again, as when the player turns music on.
	/// </summary>
	public void PlayMusic()
	{
		if (Toolbox.Instance.statePersister.MusicEnabled)
		{
			_musicSource.Play();
		}
	}

	public void StopMusic()
	{
		_musicSource.Stop();
	}

	public void PauseStartMusic()
	{
		if (_currentMusic == Music.StartScreen)
		{
			_musicSource.Pause();
		}
	}

	public void ResumeStartMusic()
	{
		if (_currentMusic == Music.StartScreen && Toolbox.Instance.statePersister.MusicEnabled)
		{
			_musicSource.UnPause();
		}
	}

	/// <summary>
	/// The in-game music is the main or the daily puzzle music.
	/// </summary>
	public void PauseInGameMusic()
	{
		if (_currentMusic == Music.MainGame || _currentMusic == Music.DailyGame)
		{
			_musicSource.Pause();
		}
	}

	public void ResumeInGameMusic()
	{
		if ((_currentMusic == Music.MainGame || _currentMusic == Music.DailyGame) && Toolbox.Instance.statePersister.MusicEnabled)
		{
			_musicSource.UnPause();
		}
	}

	/// <summary>
	/// The music already playing goes on without restarting.
	/// </summary>
	void SwitchMusic(Music music, AudioClip clip)
	{
		if (_currentMusic == music && _musicSource.isPlaying)
		{
			return;
		}
		_currentMusic = music;
		_musicSource.clip = clip;
		if (music == Music.DailyGame)
		{
			_dailyMusicStartTime = Time.time;
		}
		PlayMusic();
	}
	#endregion

	#region Bones
	/// <summary>
	/// Each tile lifted in one selection sounds a step higher, until ResetBonePitch.
	/// </summary>
	public void PlayBoneUpSound()
	{
		PlaySound(_boneSource, boneUpSound, _bonePitch);
		_bonePitch += kBonePitchStep;
	}

	public void ResetBonePitch()
	{
		_bonePitch = 1f;
	}

	public void PlayBoneDownSound()
	{
		PlaySound(_soundSource, boneDownSound, 1f);
	}

	/// <summary>
	/// Tiles revealed one after another rise in pitch: tile index of count goes from 1 up to 1.5.
	/// </summary>
	public void PlayBoneRotateSound(int index, int numberOfBones)
	{
		PlaySound(_boneSource, boneRotateSound, 1f + 0.5f * index / numberOfBones);
	}

	public void PlayBoneFreezeSound()
	{
		PlaySound(_soundSource, boneFreezeSound, 1f);
	}

	public void PlayBoneDefreezeSound()
	{
		PlaySound(_soundSource, boneDefreezeSound, 1f);
	}

	public void PlayBoneUnderIceSound()
	{
		PlaySound(_soundSource, boneUnderIceSound, 1f);
	}

	public void PlayBoneBombSound()
	{
		PlaySound(_soundSource, boneBombSound, 1f);
	}

	/// <summary>
	/// The tick sounds higher in the last five seconds before a bomb goes off.
	/// </summary>
	public void PlayBoneBombTickSound(int secondsToBang)
	{
		PlaySound(_tickSource, boneBombTickSound, secondsToBang <= 5 ? 1.5f : 1f);
	}
	#endregion

	#region Sounds
	public void PlayWordSolvedSound() { PlaySound(_soundSource, wordSolvedSound, 1f); }
	public void PlayLightingSound() { PlaySound(_soundSource, lightingSound, 1f); }
	public void PlayUsingHintSound() { PlaySound(_soundSource, usingHintSound, 1f); }
	public void PlayLeafStartSound() { PlaySound(_soundSource, leafStartSound, 1f); }
	public void PlayLeafStopSound() { PlaySound(_soundSource, leafStopSound, 1f); }
	public void PlayPotionDropStartSound() { PlaySound(_soundSource, potionDropStartSound, 1f); }
	public void PlayPotionDropSound() { PlaySound(_soundSource, potionDropSound, 1f); }
	public void PlayWinScreenSound() { PlaySound(_soundSource, winScreenSound, 1f); }
	public void PlayNewLevelUnlockedSound() { PlaySound(_soundSource, newLevelUnlockedSound, 1f); }
	public void PlaySlidingBookSound() { PlaySound(_soundSource, slidingBookSound, 1f); }
	public void PlayBoxOpenedSound() { PlaySound(_soundSource, boxOpenedSound, 1f); }
	public void PlayButtonSound() { PlaySound(_soundSource, buttonSound, 1f); }
	public void PlayPopupSound() { PlaySound(_soundSource, popupSound, 1f); }
	public void PlayLogoSound() { PlaySound(_soundSource, logoSound, 1f); }
	public void PlayNewHintsSound() { PlaySound(_soundSource, newHintsSound, 1f); }
	public void PlayMissionInSound() { PlaySound(_soundSource, missionInSound, 1f); }
	public void PlayMissionOutSound() { PlaySound(_soundSource, missionOutSound, 1f); }
	public void PlayRouletteStartSound() { PlaySound(_soundSource, rouletteStartSound, 1f); }
	public void PlayRouletteTickSound() { PlaySound(_tickSource, rouletteTickSound, 1f); }
	public void PlayRouletteStopSound() { PlaySound(_soundSource, rouletteStopSound, 1f); }
	#endregion

	void PlaySound(AudioSource source, AudioClip clip, float pitch)
	{
		if (!Toolbox.Instance.statePersister.SoundEnabled)
		{
			return;
		}
		source.pitch = pitch;
		source.clip = clip;
		source.Play();
	}
}
