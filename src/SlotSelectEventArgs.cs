/*
 * Event data for a slot selection, with nothing beyond EventArgs.
 */
using System;

public class SlotSelectEventArgs : EventArgs
{
}
