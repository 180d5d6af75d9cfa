/*
 * Looks up hatch command objects by name. The constructor preloads seven names, each wrapping the
 * matching hatch command binding. The indexer returns the stored entry, or builds one from the
 * key, stores it and returns it, so later lookups of that same unknown name give back the same
 * instance.
 */
using System;
using System.Collections.Generic;

using Autodesk.Windows;

#pragma warning disable 1591

namespace Autodesk.AutoCAD.Ribbon
{
	internal class HatchCommands : Autodesk.AutoCAD.Windows.Data.ILookup<HatchCommand>
	{
		/// <summary>
		/// The dictionary grows on lookup and is not limited to the preloaded keys.
		/// </summary>
		Dictionary<string, HatchCommand> mCommands;
		
		public HatchCommands()
		{
			mCommands = new Dictionary<string, HatchCommand>();
			mCommands.Add("PickPoints", new HatchCommand(ApplicationServices.Application.UIBindings.HatchCommands.PickPoints));
			mCommands.Add("SelectObjects", new HatchCommand(ApplicationServices.Application.UIBindings.HatchCommands.SelectObjects));
			mCommands.Add("RemoveBoundaries", new HatchCommand(ApplicationServices.Application.UIBindings.HatchCommands.RemoveBoundaries));
			mCommands.Add("LaunchDialog", new HatchCommand(ApplicationServices.Application.UIBindings.HatchCommands.LaunchDialog));
			mCommands.Add("SetOrigin", new HatchCommand(ApplicationServices.Application.UIBindings.HatchCommands.SetOrigin));
			mCommands.Add("MatchProperties", new HatchCommand(ApplicationServices.Application.UIBindings.HatchCommands.MatchProperties));
			mCommands.Add("RecreateBoundaries", new HatchCommand(ApplicationServices.Application.UIBindings.HatchCommands.RecreateBoundaries));
		}

		public HatchCommand this[String key]
		{
			get
			{
				HatchCommand command = null;
				// A null key makes the dictionary throw ArgumentNullException.
				if(mCommands.TryGetValue(key, out command))
				{
					return command;
				}
				else
				{
					command = new HatchCommand(key);
					mCommands.Add(key, command);
					return command;
				}
			}
		}

        /// <summary>
        /// Returns this same instance, so a path that goes through Commands reaches the indexer.
        /// </summary>
        public HatchCommands Commands
        {
            get { return this; }
        }
    }
}
