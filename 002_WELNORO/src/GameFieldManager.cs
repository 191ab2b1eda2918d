/*
 * Singleton base giving field managers save and restore hooks that do nothing.
 */
using UnityEngine;

public abstract class GameFieldManager<T> : SingletonMonoBehaviour<T> where T : MonoBehaviour
{
    public virtual void OnRestoreData(PlayData data){}
    public virtual void OnWriteData(PlayData data){}
}
