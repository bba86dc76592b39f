/*
 * Static helpers shared across scenes: delayed SendMessage calls through SMTimer components,
 * one-shot sounds, popup handling, wheel collider switching and name lookups. Music volume
 * settings live here as static fields.
 */
using UnityEngine;
using System.Collections;

public class SMUtil {

	public static float MaxMusicVolume = 0.8f;
	public static float musicVolumeOffset = 1.0f;
	public static float musicVolume = 0.8f;

	/// <summary>
	/// Each call adds a new SMTimer to target, so several timers on one object run side by side.
	/// m_HasParam is true here, so param is passed even when it is null.
	/// </summary>
	public static SMTimer MakeTimer(GameObject target, float interval, string method, object param)
	{
		SMTimer timer = target.AddComponent(typeof(SMTimer)) as SMTimer;
		timer.m_Interval = interval;
		timer.m_Method = method;
		timer.m_Param = param;
		timer.m_HasParam = true;
		return timer;
	}

	public static void Callback(GameObject target, float interval, string method)
	{
		SMTimer timer = MakeTimer(target, interval, method, null);
		// Cleared after MakeTimer so the message goes out without an argument, for receiver
		// methods that take none.
		timer.m_HasParam = false;
	}

	public static void PlayOneTime(GameObject owner, AudioClip clip, Vector3 position, float volume)
	{
		if(clip == null)
			return;
		AudioSource source = owner.AddComponent(typeof(AudioSource)) as AudioSource;
		source.clip = clip;
		// The volume is scaled by NGUI's global sound volume, e.g. 0.5 with soundVolume 0.8 plays
		// at 0.4.
		source.volume = volume * NGUITools.soundVolume;
		source.Play();
	}

	public static void VibrateDevice()
	{
		SMDebug.Log("Vibrate");
	}

	public static void DestroyNetConnection()
	{
		GameObject net = GameObject.Find("/NetConnection");
		if(net)
			Object.Destroy(net);
	}

	public static void SetActiveCarWheelCollider(GameObject car, bool enable)
	{
		WheelCollider wheel = car.GetComponent(typeof(WheelCollider)) as WheelCollider;
		if(wheel)
			wheel.enabled = enable;
		// Recurses into every child, so wheel colliders at any depth under car are switched.
		foreach(Transform child in car.transform)
			SetActiveCarWheelCollider(child.gameObject, enable);
	}

	// Closes the topmost open popup as its No button would, and returns it.
	public static GameObject escapeKey()
	{
		Object[] popups = Object.FindObjectsOfType(typeof(PopupUIYN));
		if(popups.Length == 0)
			return null;
		PopupUIYN top = popups[popups.Length-1] as PopupUIYN;
		top.OnNo();
		return top.gameObject;
	}

	public static GameObject findObjByName(string name, bool isRoot)
	{
		// A leading slash makes GameObject.Find match root objects only, e.g.
		// findObjByName("SharedData", true) looks up "/SharedData".
		return GameObject.Find(isRoot ? "/" + name : name);
	}

	public static void PopupInfoMessage(TextType type)
	{
		GameObject popup = new GameObject("PopupInfo");
		// The popup gets no target, so both OnYes and OnNo just destroy it.
		PopupUIYN info = popup.AddComponent(typeof(PopupUIYN)) as PopupUIYN;
		info.m_Label1 = popup.AddComponent(typeof(UILabel)) as UILabel;
		info.m_Label1.text = ChangeLanguagePack.GetText(type);
	}
}
