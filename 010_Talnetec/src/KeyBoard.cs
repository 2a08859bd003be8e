/*
 * Relays key presses to subscribers through one static multicast delegate: KeyPressed or
 * CallKeyEventHandler raises KeyDown with a null sender and the pressed character, while the
 * synchronized accessors serialize adding and removing handlers.
 */
using System.Runtime.CompilerServices;

public class KeyBoard
{
    public class KeyEventArgs
    {
        public char Key;

        public KeyEventArgs(char Key) : base()
        {
            this.Key = Key;
        }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    static KeyEventHandler k;

    public static void KeyPressed(char k)
    {
        CallKeyEventHandler(k);
    }

    public static event KeyEventHandler KeyDown
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            k += value;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            k -= value;
        }
    }

    public static void CallKeyEventHandler(char c)
    {
        // Copied into a local so that a handler removed on another thread between the null check
        // and the call cannot leave it null.
        KeyEventHandler handler = k;
        if (handler != null)
        {
            handler(null, new KeyEventArgs(c));
        }
    }
}
