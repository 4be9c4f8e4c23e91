/*
 * Waits for a set of singleton types, then runs one final callback. Each Depend call records a
 * type and registers a handler with Singletons; when that handler runs, it passes the singleton to
 * the caller's action, strikes the type off the list and re-checks. Callback stores the final
 * action and runs it at once if every recorded type was already handled. Finish runs the callback
 * exactly once and drops all state, after which any further call throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalneVia.SingletonSystem
{
	public class SingletonDependencies
	{
		private Singletons       singletons;
		/// <summary>
		/// Pending types. A type depended on twice appears twice and needs two handler runs, since
		/// each run removes only one entry.
		/// </summary>
		private List<Type>       dependencies;
		private Action           callback;
		private bool             finished;
		/// <summary>
		/// Set when the list empties before Callback was supplied, so Callback knows to finish
		/// immediately.
		/// </summary>
		private bool             dependenciesMet;
		public SingletonDependencies(Singletons singletons)
		{
			this.singletons = singletons;
			dependencies = new List<Type>();
		}
		
		public SingletonDependencies Depend<TVal>(Action<TVal> action) where TVal : Singleton
		{
			CheckFinish();
			dependencies.Add(typeof(TVal));
			// The handler checks for finish first, so a handler that runs after the callback has
			// fired throws instead of reviving cleared state.
			this.singletons.Depend((TVal singleton) => {
				CheckFinish();
				action(singleton);
				this.dependencies.Remove(typeof(TVal));
				Check();
			});
			return this;
		}

		/// <summary>
		/// With no Depend calls at all, Check sees an empty list and runs the callback straight
		/// away.
		/// </summary>
		public void Callback(Action onDependenciesSatisfied)
		{
			CheckFinish();
			this.callback = onDependenciesSatisfied;
			if (dependenciesMet)
			{
				Finish();
				return;
			}
			Check();
		}

		private void Check()
		{
			CheckFinish();
			if (dependencies.Count == 0)
			{
				if (callback == null)
				{
					dependenciesMet = true;
					return;
				}
				Finish();
			}
		}

		private void CheckFinish()
		{
			if (finished)
			{
				throw new InvalidOperationException("Already finished!");
			}
		}

		private void Finish()
		{
			CheckFinish();
			this.callback();
			// Nulling the fields frees the singletons, callback and list. The finished flag below
			// makes later calls throw rather than hit these nulls.
			this.singletons = null;
			this.callback = null;
			this.dependencies = null;
			finished = true;
		}
	}
}
