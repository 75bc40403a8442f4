// Stand-in for Unity 4.x's yield instructions: YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, Coroutine and AsyncOperation. They are markers; Engine's coroutine
// scheduler gives them their meaning.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A running coroutine. It stops when it ends, when it is stopped, or when its MonoBehaviour's
	// GameObject is destroyed or deactivated.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal IEnumerator m_Routine;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;

		// What it waits for (set after each yield).
		internal int m_ReadyFrame;
		internal float m_WaitUntil;
		internal int m_EndOfFrame = -1;     // frame whose end-of-frame pass resumes it
		internal Coroutine m_WaitFor;
		internal AsyncOperation m_WaitOp;

		internal Coroutine() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		bool m_AllowSceneActivation = true;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }

		// When false, a level load holds at progress 0.9 until it is set to true.
		public bool allowSceneActivation
		{
			get { return m_AllowSceneActivation; }
			set { m_AllowSceneActivation = value; }
		}
	}
}
