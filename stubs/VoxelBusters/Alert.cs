// Stand-in for the native plugins' alert dialog (VoxelBusters.NativePlugins): Show keeps the alert on screen until a test presses a button.
using System;

namespace VoxelBusters.NativePlugins
{
    public class Alert
    {
        private Action onPositive, onNeutral;

        /// <summary>Test hook: the alert on screen, or null.</summary>
        public static Alert Current { get; private set; }

        public string Title { get; }
        public string Message { get; }
        public string PositiveButton { get; private set; }
        public string NeutralButton { get; private set; }

        static Alert()
        {
            UnityEngine.EngineHost.Cleared += () => Current = null;
        }

        public Alert(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public Alert SetPositiveButton(string text, Action onClick)
        {
            PositiveButton = text;
            onPositive = onClick;
            return this;
        }

        public Alert SetNeutralButton(string text, Action onClick)
        {
            NeutralButton = text;
            onNeutral = onClick;
            return this;
        }

        public void Show()
        {
            Current = this;
        }

        /// <summary>Test hook: the player presses the positive button.</summary>
        public void PressPositive()
        {
            Close(onPositive);
        }

        /// <summary>Test hook: the player presses the neutral button.</summary>
        public void PressNeutral()
        {
            Close(onNeutral);
        }

        private void Close(Action onClick)
        {
            if (Current == this)
            {
                Current = null;
            }
            onClick?.Invoke();
        }
    }
}
