/*
 * A text box that also carries a public integer index.
 */
using System;
using System.Windows.Forms;

namespace ComSamp
{
    class SendData : System.Windows.Forms.TextBox
    {
        public int Index;
    }
}
