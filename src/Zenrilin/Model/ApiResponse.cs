/*
 * Wraps server replies: a status code, a message and side data, and in the generic form a typed
 * result.
 */
using System;

namespace Zenrilin.Model
{
	public class ApiResponse
	{
		public int code;
		public string msg;
		public ResultModifyContainer modifyData;
		public DailyEvent dailyEvent;
		public Exception innerException;
	}
	public class ApiResponse<T>
	{
		public int code;
		public string msg;
		public T result;
		public ResultModifyContainer modifyData;
		public DailyEvent dailyEvent;
		public Exception innerException;
	}
}
