using UnityEngine;

/// <summary>
/// One live instance per type, found in the scene when none has woken yet.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}

	protected virtual void Awake() {
		instance = this as T;
	}

	protected virtual void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}
}
