/*
 * Sends keystrokes to the active application through SendKeys, waiting until they are processed.
 */
using System.Windows.Forms;

namespace DRADEVO.Controls
{
    public class KeySender
    {
        public void SendKey(string key)
        {
            SendKeys.SendWait(key);
        }
    }
}
