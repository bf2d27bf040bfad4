using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using WPFHelpers.Controls;

namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        private static bool kioskKeyboardHooked;

        /// <summary>
        /// The kiosk's on-screen keyboard (MainKiosk): pressing an editable field (the three kinds
        /// Command_PreviewMouseUp knows) opens it. Hooked once for the process, since a class
        /// handler can't be removed and a second one would run the handler twice.
        /// </summary>
        internal void HookKioskKeyboard()
        {
            if (kioskKeyboardHooked)
                return;
            kioskKeyboardHooked = true;
            foreach (Type fieldType in new[] { typeof(TextBox), typeof(PasswordBox), typeof(PhiTextBox) })
            {
                new InputCaptureHost { ElementType = fieldType, owner = this }.RegisterPreviewMouseDown();
            }
        }

        private sealed partial class InputCaptureHost
        {
            private partial struct CaptureMouseStateMachine : IAsyncStateMachine
            {
                /// <summary>
                /// The body of the press handler: the manager's on-screen keyboard for the pressed
                /// field (Command_PreviewMouseUp), which awaits nothing, so it ends in one step.
                /// </summary>
                public void MoveNext()
                {
                    if (State != -1)
                        return;
                    State = -2;
                    var host = (InputCaptureHost)Host;
                    host.owner.Command_PreviewMouseUp(Control, null);
                    Builder.SetResult();
                }

                public void SetStateMachine(IAsyncStateMachine stateMachine)
                {
                    Builder.SetStateMachine(stateMachine);
                }
            }
        }
    }
}
