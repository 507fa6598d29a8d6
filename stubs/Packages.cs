// Stand-ins for the Unity packages the scripts use: URP camera data (UnityEngine.Rendering.Universal),
// the bloom volume (UnityEngine.Rendering), Localization and the Input System's pointer.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour { }
}

namespace UnityEngine.Rendering.Universal
{
    public enum AntialiasingMode { None, FastApproximateAntialiasing, SubpixelMorphologicalAntiAliasing }
    public enum AntialiasingQuality { Low, Medium, High }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderShadows = true;
        public AntialiasingMode antialiasing;
        public AntialiasingQuality antialiasingQuality = AntialiasingQuality.High;
    }
}

namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject { }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    // The locales are registered by the host; initialization is already done.
    public static class LocalizationSettings
    {
        static Locale selected;
        /// <summary>
        /// Yields nothing, so a coroutine waiting on it resumes at once; in the Localization
        /// package this is an asynchronous operation handle that completes when initialization
        /// finishes.
        /// </summary>
        public static IEnumerator InitializationOperation => Array.Empty<object>().GetEnumerator();
        public static LocalesProvider AvailableLocales { get; private set; } = new LocalesProvider();

        public static Locale SelectedLocale
        {
            get => selected ?? (AvailableLocales.Locales.Count > 0 ? AvailableLocales.Locales[0] : null);
            set => selected = value;
        }

        internal static void Clear()
        {
            selected = null;
            AvailableLocales = new LocalesProvider();
        }
    }
}

namespace UnityEngine.InputSystem
{
    using UnityEngine.InputSystem.Controls;

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    // The pointer (mouse or touch); the host presses, moves and releases it.
    public class Pointer
    {
        /// <summary>
        /// Never null here; in the Input System, current is null when no pointer device is present.
        /// </summary>
        public static Pointer current { get; internal set; } = new Pointer();
        public ButtonControl press { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control();

        internal void Set(Vector2 p, bool pressed)
        {
            position.value = p;
            press.wasPressedThisFrame |= pressed && !press.isPressed;
            press.wasReleasedThisFrame |= !pressed && press.isPressed;
            press.isPressed = pressed;
        }

        internal void EndFrame() => press.wasPressedThisFrame = press.wasReleasedThisFrame = false;
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool isPressed { get; internal set; }
        public bool wasPressedThisFrame { get; internal set; }
        public bool wasReleasedThisFrame { get; internal set; }
    }

    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }
}
