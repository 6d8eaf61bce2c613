/*
 * Tracks a one-shot wait measured from the moment WaitTick is assigned.
 */
using System;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// WaitTick を設定した時から WaitTick ミリ秒が経つまで待ち中とする
	/// </summary>
	public class TimerWait
	{
		private int startTick;
		private int waitTick;

		public int WaitTick
		{
			get { return waitTick; }
			set
			{
				waitTick = value;
				startTick = Environment.TickCount;
			}
		}

		public bool IsWaitting()
		{
			// The tick subtraction stays correct when TickCount wraps around; with a WaitTick of
			// zero or less, this is never waiting.
			return Environment.TickCount - startTick < waitTick;
		}
	}
}
