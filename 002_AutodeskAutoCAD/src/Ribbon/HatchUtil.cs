using System;

using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Ribbon
{
	internal class HatchUtil
	{
		// Returns the current hatch or null if no current hatch.
		// A current hatch exists if the object currently selected
		// is a hatch.
		// 
		public static ObjectId GetCurHatchObject()
		{
			if (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.ContainsOnly(new string[] { "Hatch" })
				&& ((DataItemCollection)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection).Count == 1)
			{
				IDataItem item = ((DataItemCollection)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection)[0] as IDataItem;
				if (item != null)
				{
					if (item.ObjectId.IsValid)
					{
						return item.ObjectId;
					}
				}
			}
			return ObjectId.Null;
		}

		// Get the current hatch layer.  This returns the current
		// hatch object's layer if it exists.  Otherwise it
		// returns a null id.
		// 
		public static ObjectId GetHatchLayer()
		{
			Database workD = HostApplicationServices.WorkingDatabase;

			if (workD == null)
			{
				return ObjectId.Null;
			}

			ObjectId layerId = ObjectId.Null;
			ObjectId hatchObj = GetCurHatchObject();
			if (hatchObj.IsValid)
			{
				using (Transaction tr = workD.TransactionManager.StartOpenCloseTransaction())
				{
					using (DBObject obj = tr.GetObject(hatchObj, OpenMode.ForRead))
					{
						Hatch hatch = obj as Hatch;
						layerId = hatch.LayerId;
					}
					tr.Commit();
				}
			}
			return layerId;
		}

		// Get the current hatch pattern layer.
		// 
		public static ObjectId GetHPLayer()
		{
			Database workD = HostApplicationServices.WorkingDatabase;

			if (workD == null)
			{
				return ObjectId.Null;
			}

			ObjectId layerId = ObjectId.Null;
			String layerName = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("HPLAYER").ToString();

			using (Transaction tr = workD.TransactionManager.StartOpenCloseTransaction())
			{
				using (LayerTable tbl = (LayerTable)tr.GetObject(workD.LayerTableId, OpenMode.ForRead))
				{
					if (tbl.Has(layerName))
					{
						layerId = tbl[layerName];
					}
					else
					{
						layerId = workD.Clayer;
					}
				}
				tr.Commit();
			}
			return layerId;
		}
	}
}
