/*
 * Declares the delegate type for a minimise-to-tray button click handler.
 */
using System;

namespace BranoTec
{
    public delegate void MinTrayBtnClickedEventHandler(object sender, EventArgs e);
}
