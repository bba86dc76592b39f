/*
 * Holds values shared between scenes under string keys; getData returns null for a missing key.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SharedData : MonoBehaviour {

	Hashtable m_Data = new Hashtable();

	public virtual object getData(string key)
	{
		return m_Data[key];
	}

	public virtual void setData(string key, object value)
	{
		m_Data[key] = value;
	}

	public virtual void removeData(string key)
	{
		m_Data.Remove(key);
	}
}
