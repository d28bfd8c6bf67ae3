/*
 * Debug text on screen: during a frame the subclasses call renderText for each line they want to
 * show, and OnGUI draws the lines of that frame in the top-left corner.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugRender : MonoBehaviour
{
	private const float LINE_HEIGHT = 20f;
	private const float LINE_WIDTH = 400f;

	private readonly List<string> lines = new List<string>();

	public DebugRender() {
	}

	// A new frame starts with no lines.
	protected virtual void Update() {
		lines.Clear();
	}

	// Shows text on line (from the top, 0 first); -1 puts it below the lines shown so far.
	public void renderText(string text, int line) {
		if (line < 0) {
			lines.Add(text);
			return;
		}
		while (lines.Count <= line) {
			lines.Add(string.Empty);
		}
		lines[line] = text;
	}

	protected virtual void OnGUI() {
		for (int i = 0; i < lines.Count; i++) {
			if (lines[i].Length > 0) {
				GUI.Label(new Rect(5f, 5f + i * LINE_HEIGHT, LINE_WIDTH, LINE_HEIGHT), lines[i]);
			}
		}
	}
}
