/*
 * Logging levels as flags. INFO (5) equals DEBUG | EXCEPT, and ERROR is zero.
 */
using System;


using UnityEngine;

using ZalvaRia;

namespace ZalvaRia
{
    // 日志级别
	[Flags]
    public enum LogLevel
    {
        ERROR = 0x00000000,
        DEBUG = 0x00000001,
        WARNING = 0x00000002,
		EXCEPT = 0x00000004,
		INFO = 0x00000005,
		CRITICAL = 0x00000020,
        NONE = 0x00000040
    };
}
