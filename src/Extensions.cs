/*
 * Extension helpers that change one part of a GameObject's transform or one colour channel while
 * keeping the other parts as they were. The setlz and setlscale helpers work in local space, while
 * setx and sety work in world space. GetChildWithName checks direct children only and gives null
 * when none matches.
 */
using UnityEngine;

public static class Extensions {
	public static void setlz(this GameObject go, float z) {
		Vector3 p = go.transform.localPosition;
		go.transform.localPosition = new Vector3(p.x, p.y, z);
	}

	public static void setlscale(this GameObject go, float scale) {
		go.transform.localScale = new Vector3(scale, scale, scale);
	}

	public static void setx(this GameObject go, float x) {
		Vector3 p = go.transform.position;
		go.transform.position = new Vector3(x, p.y, p.z);
	}

	public static void sety(this GameObject go, float y) {
		Vector3 p = go.transform.position;
		go.transform.position = new Vector3(p.x, y, p.z);
	}

	public static GameObject GetChildWithName(this GameObject go, string name) {
		foreach (Transform child in go.transform) {
			// The first matching child wins when several share the name.
			if (child.name == name) {
				return child.gameObject;
			}
		}
		return null;
	}

	public static void SetAlpha(this SpriteRenderer sprite, float alpha) {
		Color c = sprite.color;
		sprite.color = new Color(c.r, c.g, c.b, alpha);
	}

	public static void SetAlpha(this Material material, float alpha) {
		Color c = material.color;
		material.color = new Color(c.r, c.g, c.b, alpha);
	}
}
