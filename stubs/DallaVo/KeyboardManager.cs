// Stand-in for the device's on-screen keyboard: the host types the text through Type.
using System;

namespace DallaVo.Utilities
{
    public class KeyboardManager : Manager
    {
        private Action<string> completionAction;

        /// <summary>
        /// The keyboard's text: what it opened with, then what was typed.
        /// </summary>
        public string Text { get; private set; }

        public void OpenKeyboard(string text, Action<string> completionAction)
        {
            Text = text;
            this.completionAction = completionAction;
        }

        /// <summary>
        /// Enters the text and closes the keyboard; false when no keyboard is open.
        /// </summary>
        public bool Type(string text)
        {
            var action = completionAction;

            if (action == null)
            {
                return false;
            }

            completionAction = null;
            Text = text;
            action(text);

            return true;
        }
    }
}
