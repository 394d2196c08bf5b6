/*
 * Base for UI view controllers: it finds its RectTransform on first access and caches it, and
 * offers an overridable, empty Title.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ViewController : MonoBehaviour {

	private RectTransform cachedRectTransform;
	public RectTransform CachedRectTransform {
		get {
			if (cachedRectTransform == null) {
				cachedRectTransform = GetComponent<RectTransform>();
			}
			return cachedRectTransform;
		}
	}
	public virtual string Title {
		get {return string.Empty;}
		set {}
	}
}
