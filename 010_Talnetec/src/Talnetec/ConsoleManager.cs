/*
 * Holds named consoles created on first lookup, tracks which one is active, and draws a row of
 * console names plus the active console's buffer. Pressing '1' through KeyDown cycles the active
 * console at most once per KeyDelay seconds. The constructor creates "stdout" first, so the
 * default Active name exists when Draw looks it up.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;

namespace Talnetec
{
    public class ConsoleManager
    {
        Dictionary<string, Console> consoles;
        FontBitmapped font;
        public double KeyDelay = 0.3;
        public string Active = "stdout";
        DateTime lastKeyChange;

        public ConsoleManager()
        {
            consoles = new Dictionary<string, Console>();
            font = new FontBitmapped();
            lastKeyChange = DateTime.Now;

            Console stdout = this["stdout"];
            stdout.Write("stdio console inited");
        }

        public Console this[string consoleName]
        {
            get
            {
                // An unknown name makes a new empty console, so a lookup never fails and also adds
                // the name to cycling and the name row.
                if (!consoles.ContainsKey(consoleName))
                {
                    consoles[consoleName] = new Console(consoleName);
                }
                return consoles[consoleName];
            }
        }

        public void KeyDown(object sender, KeyBoard.KeyEventArgs e)
        {
            char c = e.Key;
            switch (c)
            {
                case '1':
                    // A key that repeats within KeyDelay (0.3 s by default) of the last switch is
                    // ignored.
                    if ( lastKeyChange + TimeSpan.FromSeconds(KeyDelay) < DateTime.Now)
                    {
                        NextConsole();
                        lastKeyChange = DateTime.Now;
                    }
                    break;
                default:
                    break;
            }
        }

        public void NextConsole()
        {
            String first = null;
            bool seen = false;
            // Picks the key after Active in the dictionary's enumeration order, wrapping to the
            // first: with stdout and log, stdout goes to log and log back to stdout. If Active is
            // not found, it also becomes the first key.
            foreach (String s in consoles.Keys)
            {
                if( first == null )
                    first = s;
                if (seen)
                {
                    Active = s;
                    return;
                }
                if (Active.Equals(s))
                    seen = true;
            }
            Active = first;
        }

        public void Draw()
        {
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glDisable(Gl.GL_DEPTH_TEST);

            Console active = consoles[Active];
            int pos = 0;
            foreach (string s in consoles.Keys)
            {
                double c = 1;
                if (s == Active)
                {
                    c = 0;
                }
                font.Write(pos, 24, s, 1, 1, c);
                // Each label starts after the previous one's length plus two; the active name gets
                // 0 as the last argument, the others 1.
                pos += s.Length + 2;
            }

            font.Write(0,30,"oerucgdirocgeduic",1,1,1);
            
            if (active != null)
            {
                (active).Draw(font);
            }
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glEnable(Gl.GL_DEPTH_TEST);
        }
    }
}
