// Stand-in for the Daikon Forge GUI library (df* types): components that only hold their values; tweens record the order they were played.
using UnityEngine;

public class dfControl : MonoBehaviour {
	[SerializeField] bool m_IsVisible = true;
	[SerializeField] bool m_IsInteractive = true;

	public bool IsVisible {
		get { return m_IsVisible; }
		set { m_IsVisible = value; }
	}

	public bool IsInteractive {
		set { m_IsInteractive = value; }
	}
}

public class dfLabel : dfControl {
	[SerializeField] string m_Text = "";

	public string Text {
		get { return m_Text; }
		set { m_Text = value; }
	}
}

public class dfRadialSprite : dfControl {
	[SerializeField] float m_FillAmount = 1f;

	public float FillAmount {
		set { m_FillAmount = value; }
	}
}

public class dfGUIManager : MonoBehaviour {
	[SerializeField] int m_FixedHeight = 720;

	public int FixedHeight {
		get { return m_FixedHeight; }
		set { m_FixedHeight = value; }
	}
}

/// <summary>
/// Play animates nothing: it stamps PlayedOrder from one counter shared by all tweens, so the host
/// can tell which tween ran last (0 = never played).
/// </summary>
public abstract class dfTweenPlayableBase : MonoBehaviour {
	static int s_PlayCounter;

	public int PlayedOrder;

	public void Play() {
		s_PlayCounter++;
		PlayedOrder = s_PlayCounter;
	}

	internal static void ResetPlayCounter() {
		s_PlayCounter = 0;
	}
}

public class dfTweenFloat : dfTweenPlayableBase {
}

public class dfTweenVector3 : dfTweenPlayableBase {
	[SerializeField] Vector3 m_EndValue;

	public Vector3 EndValue {
		get { return m_EndValue; }
		set { m_EndValue = value; }
	}
}
