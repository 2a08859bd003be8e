/*
 * Effect that writes the seconds elapsed since construction, or since the last Start call, into
 * the shared parameter table under "timer".
 */
using System;
using System.Collections;

namespace Talnetec.Effects
{
	public class Timer : Effect
	{
		private DateTime time = DateTime.Now;
		
		public Timer()
		{
			Console.WriteLine("init of timer called");
		}
		~Timer()
		{
			Console.WriteLine("deinit called of Timer");
		}
		
		public void Start()
		{
			time = DateTime.Now;
		}
		
		public Hashtable Draw(Hashtable parameters)
		{
			// A tick is 100 ns, so multiplying by 1e-7 gives seconds: 15,000,000 ticks become 1.5.
			parameters["timer"] = checked(DateTime.Now.Ticks - time.Ticks) * 1e-7;
			return parameters;
		}
		
		public void Stop()
		{
			Console.WriteLine("stop called");
		}
		
	}
}
