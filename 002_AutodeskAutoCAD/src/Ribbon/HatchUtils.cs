/*
 * Opens the selected hatch read-only through an open-close transaction on the working database and
 * reads its annotative state.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Ribbon
{
	internal static class HatchUtils
	{
		// Returns true if the current hatch (the one selected hatch,
		// see HatchUtil.GetCurHatchObject) is annotative.
		// 
		public static bool IsCurrentHatchAnnotative()
		{
			ObjectId hatchObj = HatchUtil.GetCurHatchObject();
			Database workD = HostApplicationServices.WorkingDatabase;

			// With no valid id or no working database, nothing is opened and the answer is false.
			if (!hatchObj.IsValid || workD == null)
			{
				return false;
			}

			bool bAnnotative = false;
			using (Transaction tr = workD.TransactionManager.StartOpenCloseTransaction())
			{
				using (DBObject obj = tr.GetObject(hatchObj, OpenMode.ForRead))
				{
					Hatch hatch = obj as Hatch;
					// An object that is not a Hatch, or any state other than True, gives false.
					bAnnotative = hatch != null && hatch.Annotative == AnnotativeStates.True;
				}
				tr.Commit();
			}
			return bAnnotative;
		}
	}
}
