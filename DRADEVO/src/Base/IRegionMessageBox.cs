/*
 * Message region set up by Initialize with two texts, and OnClosed reports closing.
 */
using System;

namespace DRADEVO.Base
{
	public interface IRegionMessageBox
	{
		void Initialize(string message, string subMessage);
		bool IsRegionVisible { get; set; }
		event EventHandler OnClosed;
	}
}
