/*
 * Declares combinable bit flags for log entry kinds, each value offered under both an e-prefixed
 * and a plain name.
 */
using System;
using System.Diagnostics;

namespace MineRia
{
	[Flags]
	public enum ErrorLogType
	{
		eNone = 0x000,
		eError = 0x001,
		eWarning = 0x002,
		eDebug = 0x004,
		eInfo = 0x008,
		ePerformance = 0x010,
		eException = 0x020,
		None = 0x000,
		Error = 0x001,
		Warning = 0x002,
		Debug = 0x004,
		Info = 0x008,
		Performance = 0x010,
		Exception = 0x020
	}
}
