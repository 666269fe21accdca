/*
 * Event data that carries a machine name and its load type.
 */
using System;

public class MachineClickedEvent : EventArgs
{
	public string MachineName { get; set; }
	public string LoadType { get; set; }
}
