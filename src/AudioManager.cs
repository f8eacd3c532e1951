/*
 * Keeps one persistent audio object with fixed sources for music, character voice, the border
 * sound and the looping warning, plus a short-lived source for each effect. Update drives the
 * music fades, which move volume between 0 and 0.7, and removes effect sources that have stopped.
 * A PlayMusic call made during a fade-out is stored in _playName and started when the fade reaches
 * zero. The sound switch is applied to each new source as it starts, while the music switch only
 * mutes the music source. The static instance is set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

	public float _fadeInSpeed;
	public float _fadeOutSpeed;

	public AudioClip[] SFX;
	public AudioClip[] Music;
	
	public List<AudioClip> CharGoodClips;
	public List<AudioClip> CharHurtClips;
	public List<AudioClip> CharStartClips;
	public List<AudioClip> CharEndClips;

	public static AudioManager instance;

	private AudioSource _musicAudioSource;
	private AudioSource _playerAudioSource;
	private List<AudioSource> _sfxAudioSources;
	private AudioSource _borderSfxAudioSource;
	private AudioSource _warningSfxAudioSource;

	private bool _isFadingOut = false;
	private bool _isFadingIn = false;

	private MusicClips _currentMusicClipName = MusicClips.NONE;
	private bool _playWithFadeIn = false;
	private MusicClips _playName = MusicClips.NONE;

	private bool _musicIsON = false;
	private bool _soundIsON = false;

	public bool MusicIsPlaying { get { return _musicAudioSource.isPlaying; } }
	public MusicClips CurrentMusicClipName { get { return _currentMusicClipName; } }

	/// <summary>
	/// Resource folders, indexed by the value passed to LoadCharacterClips.
	/// </summary>
	private string[] _charPaths = new string[]
	{
		"Sounds/Nolik",
		"Sounds/Simka",
		"Sounds/Verta",
		"Sounds/Shpulya",
		"Sounds/Dedus",
        "Sounds/Firer"
	};

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		_musicAudioSource = gameObject.AddComponent<AudioSource>();
		_playerAudioSource = gameObject.AddComponent<AudioSource>();
		_sfxAudioSources = new List<AudioSource>();
		_borderSfxAudioSource = gameObject.AddComponent<AudioSource>();

		_warningSfxAudioSource = gameObject.AddComponent<AudioSource>();
		_warningSfxAudioSource.loop = true;
		_warningSfxAudioSource.volume = 1.2f;

		instance = this;
	}

	void Update()
	{
		// Fade-in is checked first, so a fade-out requested while fading in waits until the volume
		// has reached 0.7.
		if(_isFadingIn)
		{
			OnFadeIn();
		}
		else if(_isFadingOut)
		{
			OnFadeOut();
		}

		if(_sfxAudioSources.Count > 0)
		{
			CheckSFXAudioSources();
		}
	}

	private void CheckSFXAudioSources()
	{
		for(int i = 0; i < _sfxAudioSources.Count; i++)
		{
			if(!_sfxAudioSources[i].isPlaying)
			{
				Destroy(_sfxAudioSources[i]);
				_sfxAudioSources.RemoveAt(i);
			}
		}
	}

	private void OnFadeIn()
	{
		// With _fadeInSpeed 0.35 and a 0.02 s frame, the volume rises by 0.007 per frame, so going
		// from 0 to the 0.7 cap takes about 2 s.
		float resultVolume = _musicAudioSource.volume + _fadeInSpeed * Time.deltaTime;

		if(resultVolume >= 0.7f)
		{
			_isFadingIn = false;
			_musicAudioSource.volume = 0.7f;
		}
		else
		{
			_musicAudioSource.volume = resultVolume;
		}
	}

	private void OnFadeOut()
	{
		float resultVolume = _musicAudioSource.volume - _fadeOutSpeed * Time.deltaTime;

		if(resultVolume <= 0)
		{
			_isFadingOut = false;
			_musicAudioSource.volume = 0.0f;
			_musicAudioSource.clip = null;
			_musicAudioSource.loop = false;
			_musicAudioSource.Stop();

			// Starts the clip queued by PlayMusic during the fade, with or without its own
			// fade-in, and then clears the queue.
			if(_playName != MusicClips.NONE)
			{
				if(_playWithFadeIn)
				{
					_isFadingIn = true;
				}
				else
				{
					_musicAudioSource.volume = 0.7f;
				}

				_musicAudioSource.clip = Music[(int)_playName];
				_musicAudioSource.loop = true;
				_musicAudioSource.Play();

				_currentMusicClipName = _playName;
				_playName = MusicClips.NONE;
			}
		}
		else
		{
			_musicAudioSource.volume = resultVolume;
		}
	}

	public void LoadCharacterClips(int index)
	{
		string prefix = string.Empty;

		CharGoodClips = new List<AudioClip>();
		CharHurtClips = new List<AudioClip>();
		CharStartClips = new List<AudioClip>();
		CharEndClips = new List<AudioClip>();

		// Throws for an index outside the six entries of _charPaths.
		AudioClip[] clips = Resources.LoadAll<AudioClip>(_charPaths[index]);

		foreach(AudioClip clip in clips)
		{
			// The category is the text before the first underscore, so "hurt_02" goes to
			// CharHurtClips. A name without an underscore is taken whole, and unknown prefixes are
			// ignored.
			prefix = clip.name.Split(new char[]{'_'})[0];

			if(prefix.Equals("good"))
			{
				CharGoodClips.Add(clip);
			}
			else if(prefix.Equals("hurt"))
			{
				CharHurtClips.Add(clip);
			}
			else if(prefix.Equals("start"))
			{
				CharStartClips.Add(clip);
			}
			else if(prefix.Equals("end"))
			{
				CharEndClips.Add(clip);
			}
		}
	}

	public void PlayCharacterClip(CharacterClips clip)
	{
		int index = 0;

		// Stopping first means only one voice line plays at a time.
		if(_playerAudioSource.isPlaying)
		{
			_playerAudioSource.Stop();
		}
		
		switch(clip)
		{
		case CharacterClips.Good:

			if(CharGoodClips.Count > 0)
			{
				// The int overload excludes the maximum, so any clip in the list can be picked. An
				// empty list plays nothing.
				index = Random.Range(0, CharGoodClips.Count);
				_playerAudioSource.clip = CharGoodClips[index];
				_playerAudioSource.Play();
			}
			break;

		case CharacterClips.Hurt:

			if(CharHurtClips.Count > 0)
			{
				index = Random.Range(0, CharHurtClips.Count);
				_playerAudioSource.clip = CharHurtClips[index];
				_playerAudioSource.Play();
			}
			break;

		case CharacterClips.StartGame:

			if(CharStartClips.Count > 0)
			{
				index = Random.Range(0, CharStartClips.Count);
				_playerAudioSource.clip = CharStartClips[index];
				_playerAudioSource.Play();
			}
			break;

		case CharacterClips.EndGame:

			if(CharEndClips.Count > 0)
			{
				index = Random.Range(0, CharEndClips.Count);
				_playerAudioSource.clip = CharEndClips[index];
				_playerAudioSource.Play();
			}
			break;
		}

		// SwitchSoundState unmutes it again when sound is switched back on.
		if(!_soundIsON)
		{
			_playerAudioSource.mute = true;
		}
	}

    public void PlaySFX(SFXClips name)
    {
		// A new source per call lets effects overlap; Update removes it once it has stopped
		// playing.
		AudioSource source = gameObject.AddComponent<AudioSource>();

		source.clip = SFX[(int)name];
		source.Play();

		if(!_soundIsON)
		{
			source.mute = true;
		}

		_sfxAudioSources.Add(source);
    }

	public void PlayMusic(MusicClips name, bool withFadeIn)
    {
		if(_isFadingOut)
		{
			_playName = name;
			_playWithFadeIn = withFadeIn;
		}
		else
		{
			if(withFadeIn)
			{
				_musicAudioSource.volume = 0f;
				_isFadingIn = true;
			}
			else
			{
				_musicAudioSource.volume = 0.7f;
			}

			_musicAudioSource.clip = Music[(int)name];
			_musicAudioSource.loop = true;
			_musicAudioSource.Play();

			_currentMusicClipName = name;
		}
    }

	public void PlayBorderSFX()
	{
		if(!_borderSfxAudioSource.isPlaying)
		{
            // Picks SFX index 15, 16 or 17, because the int maximum is exclusive. Nothing restarts
            // while one is still playing.
            int index = Random.Range(15, 18);
            _borderSfxAudioSource.clip = SFX[index];
            _borderSfxAudioSource.Play();

            if (!_soundIsON)
            {
                _borderSfxAudioSource.mute = true;
            }
		}
	}

	public void StopMusic(bool withFadeOut)
	{
		if(withFadeOut)
		{
			_isFadingOut = true;
		}
		else
		{
			// Clearing the clip and the loop flag matches the end state of a finished fade-out.
			_musicAudioSource.clip = null;
			_musicAudioSource.loop = false;
			_musicAudioSource.Stop();
		}
	}
    
    public void StopSFX()
    {
		for(int i = 0; i < _sfxAudioSources.Count; i++)
		{
			_sfxAudioSources[i].Stop();
			Destroy(_sfxAudioSources[i]);
			_sfxAudioSources.RemoveAt(i);
			// Steps back after RemoveAt so the next source, now shifted into slot i, is not
			// skipped.
			i--;
		}
    }

	public void PlayWarningSFX()
	{
		if(!_warningSfxAudioSource.isPlaying)
		{
			// The source loops, so the warning continues until StopWarningSFX; muting only
			// silences it.
			_warningSfxAudioSource.clip = SFX[(int)SFXClips.Warning];
			_warningSfxAudioSource.Play();

			if(!_soundIsON)
			{
				_warningSfxAudioSource.mute = true;
			}
		}
	}

	public void StopWarningSFX()
	{
		if(_warningSfxAudioSource.isPlaying)
		{
			_warningSfxAudioSource.Stop();
		}
	}

	public void SwitchSoundState(bool state)
	{
		_soundIsON = state;

		// The voice, border and warning sources follow at once, so a looping warning falls silent
		// too and a source muted while sound was off is heard again.
		_playerAudioSource.mute = !state;
		_borderSfxAudioSource.mute = !state;
		_warningSfxAudioSource.mute = !state;

		// Temporary effect sources follow the same switch.
		if(!state)
		{
			foreach(AudioSource source in _sfxAudioSources)
			{
				source.mute = true;
			}
		}
		else
		{
			foreach(AudioSource source in _sfxAudioSources)
			{
				source.mute = false;
			}
		}
	}

	public void SwitchMusicState(bool state)
	{
		_musicIsON = state;

		// Only mutes: playback and fades keep running, so music resumes at its current point when
		// switched back on.
		if(!state)
		{
			_musicAudioSource.mute = true;
		}
		else
		{
			_musicAudioSource.mute = false;
		}
	}
}
