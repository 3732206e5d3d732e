/*
 * Builds touch behaviors in which a 750 ms long press runs a copy command. The command parameter
 * is bound by path to the behavior's binding context.
 */
using System.Windows.Input;
using CommunityToolkit.Maui.Behaviors;

namespace NordaVo.Framework
{
    public static class UIHelpers
    {
        internal static TouchBehavior GetCopyTouchBehavior(ICommand copyMessageCommand, string commandParameterName)
        {
            var touchBehavior = new TouchBehavior()
            {
                LongPressCommand = copyMessageCommand,
                LongPressDuration = 750
            };

            touchBehavior.SetBinding(TouchBehavior.LongPressCommandParameterProperty, commandParameterName);

            return touchBehavior;
        }

        /// <summary>
        /// A tap runs the dial command and a long press runs the copy command, and both receive the
        /// same bound value as their parameter.
        /// </summary>
        internal static TouchBehavior GetCopyAndDialTouchBehavior(ICommand copyMessageCommand, ICommand dialPhoneNumberCommand, string commandParameterName)
        {
            var touchBehavior = new TouchBehavior()
            {
                Command = dialPhoneNumberCommand,
                LongPressCommand = copyMessageCommand,
                LongPressDuration = 750
            };
            touchBehavior.SetBinding(TouchBehavior.CommandParameterProperty, commandParameterName);
            touchBehavior.SetBinding(TouchBehavior.LongPressCommandParameterProperty, commandParameterName);

            return touchBehavior;
        }
    }
}
