/*
 * Plays a car's engine loop and one-shot impact and crash sounds. Static PlayImpact and PlayCrash
 * drop calls within one second of the last accepted one and raise static events that every enabled
 * instance handles; one-shots play on temporary AudioSources under a child object made in Awake.
 * Static SetDriveSpeed keeps the highest speed reported since the last LateUpdate, which eases the
 * saved speed toward it and clears it; PlayEngine sets engine pitch and volume from that saved
 * speed each frame.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class CarSounds : MonoBehaviour
{
	private const float TIME_BETWEEN_IMPACTS = 1;
	private const int IMPACTSOUNDCOUNT = 2;

	public AudioClip[] suspensionSounds;
	public AudioClip engineStart;
	public AudioClip[] engineSounds;
	public AudioClip[] crashSounds;

	AudioSource audioEngine;
	AudioSource audioOther;


	/// <summary>
	/// Shared by all instances and reset by each Start, so no impact or crash plays in the first
	/// second after a car starts.
	/// </summary>
	static float lastTimeCalled;
	static float lastTimeCalledCrash;
	
	int nextImpactSound;
	GameObject soundGO;

	public delegate void ImpactHandler(float mag);
	public static event ImpactHandler onImpact;

	public delegate void CrashSoundHandler();
	public static event CrashSoundHandler onCrash;

	IEnumerator ResumeEngineSound()
	{
		yield return null;
		if (audioEngine)
		{
			audioEngine.Play();
		}
	}

	void OnApplicationPause()
	{
		StartCoroutine(ResumeEngineSound());
	}

	void OnEnable()
	{
		onImpact += PlayImpactSound;
		onCrash += PlayCrashSound;
	}

	void OnDisable()
	{
		onImpact -= PlayImpactSound;
		onCrash -= PlayCrashSound;
	}

	public static bool CanPlayImpact()
	{
		return (Time.timeSinceLevelLoad - lastTimeCalled >= TIME_BETWEEN_IMPACTS);
	}

	public static void PlayImpact(float vol)
	{
		if (Time.timeSinceLevelLoad - lastTimeCalled < TIME_BETWEEN_IMPACTS)
		{
			return;
		}		
		lastTimeCalled = Time.timeSinceLevelLoad;

		if (onImpact != null)
		{
			onImpact(vol);
		}
	}

	public static void PlayCrash()
	{
		if (Time.timeSinceLevelLoad - lastTimeCalledCrash < TIME_BETWEEN_IMPACTS)
		{
			return;
		}
		lastTimeCalledCrash = Time.timeSinceLevelLoad;

		if (onCrash != null)
		{
			onCrash();
		}
	}


	void PlayOneShotDestroy(AudioClip clip, float vol)
	{
		// A fresh source per call lets sounds overlap; it is destroyed when its clip ends.
		AudioSource asrc = soundGO.AddComponent<AudioSource>();
		asrc.clip = clip;
		asrc.volume = vol;
		asrc.Play();
		Destroy(asrc, clip.length);
	}

	void PlayImpactSound(float volume)
	{
		if (!GameOptions.sounds) 
			return;

		// Alternates between the first two suspension sounds, starting with index 1.
		nextImpactSound = (nextImpactSound+1);
		if (nextImpactSound >= IMPACTSOUNDCOUNT) 
		{
			nextImpactSound = 0;
		}

		PlayOneShotDestroy(suspensionSounds[nextImpactSound], volume);
	}

	void PlayCrashSound()
	{
		if (!GameOptions.sounds) 
			return;

		PlayOneShotDestroy(crashSounds[Random.Range(0,crashSounds.Length)], 1f);
	}


	void Awake()
	{
		soundGO = new GameObject("1sAudio");
		soundGO.transform.position = this.transform.position;
		soundGO.transform.parent = this.transform;
	}


	void Start () 
	{
		lastTimeCalledCrash = Time.timeSinceLevelLoad;
		lastTimeCalled = Time.timeSinceLevelLoad;
		audioEngine = audio;
		audioOther = gameObject.AddComponent<AudioSource>();
		audioOther.loop = false;
		audioOther.playOnAwake = false;
		audioOther.rolloffMode = AudioRolloffMode.Linear;

		newDriveSpeed = 0f;
		saveDriveSpeed = 0f;

		StartCoroutine( PlayEngine() );
	}


	IEnumerator PlayEngine()
	{
		audioEngine.clip = engineSounds[0];
		audioEngine.Play();

		while (true)
		{
			// adjust pitch based on current drive speed
			float speedRatio = saveDriveSpeed / 45f;
			// Speed 45 gives ratio 1, pitch 0.4 and full volume; speed 0 gives pitch 0.1 and
			// volume 0.75; volume stops growing past 45.
			audioEngine.pitch = 0.1f + (speedRatio * speedRatio * 0.3f);

			if (!GameOptions.sounds) 
			{
				audioEngine.volume = 0f;
			} 
			else 
			{
				audioEngine.volume = (0.75f + 0.25f * ((speedRatio<1f) ? speedRatio : 1));
			}

			yield return null;
		}
	}


	/// <summary>
	/// Static, so it collects the maximum across all callers within a frame.
	/// </summary>
	static float newDriveSpeed;
	float saveDriveSpeed;
	public float GetDriveSpeed()
	{
		return saveDriveSpeed;
	}
	public static void SetDriveSpeed(float f)
	{
		if (newDriveSpeed < f)
		{
			newDriveSpeed = f;
		}
	}

	void LateUpdate()
	{
		if (newDriveSpeed > saveDriveSpeed) 
		{
			// Closes a fraction of the gap per second, slightly faster when slowing; e.g. a gap of
			// 10 at 60 fps shrinks by 0.15 this frame.
			saveDriveSpeed += (newDriveSpeed - saveDriveSpeed) * 0.9f * Time.deltaTime;
		} 
		else 
		{
			saveDriveSpeed += (newDriveSpeed - saveDriveSpeed) * 0.97f * Time.deltaTime;
		}

		newDriveSpeed = 0f;
	}
}
