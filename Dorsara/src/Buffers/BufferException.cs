/*
 * Buffer error exception that hands its message and optional inner exception to ExceptionBase.
 */
using System;

namespace Dorsara.Buffers
{
	internal class BufferException : ExceptionBase
	{
		public BufferException(string Message) : base(Message)
		{
		}

		public BufferException(string Message, Exception e) : base(Message, e)
		{
		}
	}
}
