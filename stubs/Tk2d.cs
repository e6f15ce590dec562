// Stand-in for 2D Toolkit (tk2d): sprites that keep the name they show, text meshes that keep
// their text, and animation libraries read from placeholder files (one clip a line: name, frames,
// fps, once|loop) whose animators count frames and fire AnimationCompleted when a once clip ends.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class tk2dSpriteDefinition {
	public string name;
}

public class tk2dSprite : MonoBehaviour {
	public Vector3 scale = new Vector3(1, 1, 1);
	private string spriteName;

	public tk2dSpriteDefinition CurrentSprite {
		get { return new tk2dSpriteDefinition { name = spriteName }; }
	}

	public void SetSprite(string name) {
		spriteName = name;
	}
}

public class tk2dTextMesh : MonoBehaviour {
	public string text = "";
}

public class tk2dSpriteAnimationClip {
	public string name;
	public int frameCount;
	public float fps;
	public bool once;
}

public class tk2dSpriteAnimation : UnityEngine.Object {
	public tk2dSpriteAnimationClip[] clips;

	public tk2dSpriteAnimationClip GetClipByName(string name) {
		return clips.FirstOrDefault(c => c.name == name);
	}

	internal static tk2dSpriteAnimation Parse(string name, string text) {
		return new tk2dSpriteAnimation {
			name = name,
			clips = text.Split('\n').Where(l => l.Trim().Length > 0).Select(l => l.Trim().Split(',')).Select(f => new tk2dSpriteAnimationClip {
				name = f[0], frameCount = int.Parse(f[1]), fps = float.Parse(f[2], CultureInfo.InvariantCulture), once = f[3] == "once"
			}).ToArray()
		};
	}
}

public class tk2dSpriteAnimator : MonoBehaviour {
	public tk2dSpriteAnimation Library;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	private tk2dSpriteAnimationClip currentClip;
	private float clipTime;
	private bool playing;

	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }

	public tk2dSpriteAnimationClip GetClipByName(string name) {
		return Library == null ? null : Library.GetClipByName(name);
	}

	/// <summary>Plays the current clip again, or the library's first one when none is set.</summary>
	public void Play() {
		Play(currentClip ?? Library.clips[0]);
	}

	public void Play(string name) {
		Play(GetClipByName(name));
	}

	public void Play(tk2dSpriteAnimationClip clip) {
		PlayFromFrame(clip, 0);
	}

	public void PlayFromFrame(string name, int frame) {
		PlayFromFrame(GetClipByName(name), frame);
	}

	void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame) {
		currentClip = clip;
		clipTime = clip == null ? 0 : frame / clip.fps;
		playing = clip != null;
	}

	public void Stop() {
		playing = false;
	}

	public void StopAndResetFrame() {
		playing = false;
		clipTime = 0;
	}

	internal void Step(float dt) {
		if (!playing) { return; }
		clipTime += dt;
		if (currentClip.once && clipTime >= currentClip.frameCount / currentClip.fps) {
			playing = false;
			if (AnimationCompleted != null) { AnimationCompleted(this, currentClip); }
		}
	}
}
