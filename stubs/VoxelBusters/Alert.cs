// Stand-in for the native plugins' alert dialog (VoxelBusters.NativePlugins): Show keeps the alert on screen until a test presses a button.
using System;

namespace VoxelBusters.NativePlugins
{
    public class Alert
    {
        private Action onPositive;

        /// <summary>Test hook: the alert on screen, or null.</summary>
        public static Alert Current { get; private set; }

        public string Title { get; }

        static Alert()
        {
            UnityEngine.EngineHost.Cleared += () => Current = null;
        }

        public Alert(string title, string message)
        {
            Title = title;
        }

        public Alert SetPositiveButton(string text, Action onClick)
        {
            onPositive = onClick;
            return this;
        }

        public Alert SetNeutralButton(string text, Action onClick)
        {
            return this;
        }

        public void Show()
        {
            Current = this;
        }

        /// <summary>Test hook: the player presses the positive button.</summary>
        public void PressPositive()
        {
            if (Current == this)
            {
                Current = null;
            }
            onPositive?.Invoke();
        }
    }
}
