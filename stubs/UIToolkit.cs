// Stand-in for the touch UI toolkit (UI, UIButton, UIContinuousButton, UIProgressBar,
// UIEdgeOffsets): the sprites the scripts create are kept by the scene's UI, and a touch on a
// button (UI.Touch, a host entry, not toolkit API) raises its onTouchDown and onTouchUp events
// while the UI's object is active.
using System.Collections.Generic;
using UnityEngine;

public class UI : MonoBehaviour {
	public static float scaleFactor = 1;
	static UI instance;
	readonly List<UISprite> sprites = new List<UISprite>();

	void Awake() {
		instance = this;
	}

	internal static void Add(UISprite sprite) {
		if (instance) instance.sprites.Add(sprite);
	}

	/// <summary>The sprite of the scene's UI made from the named image.</summary>
	public static UISprite Find(string imageName) {
		return instance ? instance.sprites.Find(s => s.imageName == imageName) : null;
	}

	/// <summary>Host entry: a finger goes down (or up) on the button made from the named image.</summary>
	public static void Touch(string imageName, bool down) {
		if (!instance || !instance.gameObject.activeInHierarchy || !(Find(imageName) is UIButton button)) return;
		UIButton.UIButtonTouchUpInsideDelegate handler = down ? button.onTouchDown : button.onTouchUp;
		if (handler != null) handler(button);
	}
}

public struct UIEdgeOffsets {
	public int top, left, bottom, right;

	public UIEdgeOffsets(int offset) {
		top = left = bottom = right = offset;
	}
}

public class UISprite {
	public string imageName;
	public Vector3 localPosition;
	public Vector3 localScale = Vector3.one;

	public void pixelsFromBottomRight(int bottom, int right) {
		localPosition = new Vector3(Screen.width - right * UI.scaleFactor, -(Screen.height - bottom * UI.scaleFactor), localPosition.z);
	}

	public void pixelsFromBottomLeft(int bottom, int left) {
		localPosition = new Vector3(left * UI.scaleFactor, -(Screen.height - bottom * UI.scaleFactor), localPosition.z);
	}
}

public class UIButton : UISprite {
	public delegate void UIButtonTouchUpInsideDelegate(UIButton sender);

	public UIButtonTouchUpInsideDelegate onTouchDown;
	public UIButtonTouchUpInsideDelegate onTouchUp;
	public bool allowTouchBeganWhenMovedOver;
	public UIEdgeOffsets highlightedTouchOffsets;
	public string highlightedImageName;

	public static UIButton create(string filename, string highlightedFilename) {
		return Made(new UIButton(), filename, highlightedFilename);
	}

	protected static T Made<T>(T button, string filename, string highlightedFilename) where T : UIButton {
		button.imageName = filename;
		button.highlightedImageName = highlightedFilename;
		UI.Add(button);
		return button;
	}
}

public class UIContinuousButton : UIButton {
	public static new UIContinuousButton create(string filename, string highlightedFilename) {
		return Made(new UIContinuousButton(), filename, highlightedFilename);
	}
}

public class UIProgressBar : UISprite {
	public float value;
	public bool resizeTextureOnChange;

	public static UIProgressBar create(string filename) {
		var bar = new UIProgressBar { imageName = filename };
		UI.Add(bar);
		return bar;
	}
}
