/*
 * Unity IMGUI helpers for use inside OnGUI. They draw buttons, toggles and labels through
 * GUILayout, each capped at the width that the given style measures for its content, so the
 * control does not stretch across the layout.
 */
using UnityEngine;

namespace ni.ui
{
    public class BaseGUIWindow : MonoBehaviour
    {
        public bool buttonClamped(string text, GUIStyle style) => GUILayout.Button(text, style, GUILayout.MaxWidth(style.CalcSize(new GUIContent(text)).x));

        public bool toggleClamped(bool state, string text, GUIStyle style) => GUILayout.Toggle(state, text, style, GUILayout.MaxWidth(style.CalcSize(new GUIContent(text)).x));

        public bool toggleClamped(bool state, GUIContent content, GUIStyle style, params GUILayoutOption[] par) => GUILayout.Toggle(state, content, style, GUILayout.MaxWidth(style.CalcSize(content).x));

        public void labelClamped(string text, GUIStyle style) => GUILayout.Label(text, style, GUILayout.MaxWidth(style.CalcSize(new GUIContent(text)).x));
    }
}
