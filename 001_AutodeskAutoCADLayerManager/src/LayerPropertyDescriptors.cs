/*
 * Provides the column descriptors and cell editors for a grid of layer records. Each descriptor
 * ties one named column to the matching member of an AbstractRecord. It reads and writes that
 * member as an untyped object, so a cell can hold DBNull.Value for a mixed or don't-care value as
 * well as a real one. Editors receive the cell value by reference, replace it and return true only
 * when it changed. The dialog editors release mouse capture on the owner control before they open
 * a modal dialog, and the linetype editor converts between names and object ids through a shared
 * cache.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.LayerManager
{
  /// <summary>
  /// Holds the behaviour shared by every column: component type object, never serialized, never
  /// reset, no custom editor and editable unless a subclass overrides IsReadOnly. Subclasses only
  /// supply GetValue and SetValue.
  /// </summary>
  abstract class LayerPropertyDescriptor :
    System.ComponentModel.PropertyDescriptor
  {
    /// <summary>
    /// The name is the column key passed to PropertyDescriptor; null means the descriptor carries
    /// no attributes.
    /// </summary>
    public LayerPropertyDescriptor(string name)
      : base(name, null)
    {
    }

    public override System.Type ComponentType
    {
      get
      {
        // Reporting object lets the descriptor accept any component here, but every subclass
        // except FillColumnPropertyDescriptor casts the component to AbstractRecord and throws
        // InvalidCastException for anything else.
        return typeof(object);
      }
    }

    public override bool ShouldSerializeValue(object component)
    {
      return false; // No need to save to ini file -- it's saved as a
                    // registry key
    }

    /// <summary>
    /// Does nothing, which matches CanResetValue returning false.
    /// </summary>
    public override void ResetValue(object component)
    {
      // not possible to reset a value
    }

    public override bool CanResetValue(object component)
    {
      return false; // Value gets stored in component
    }

    // How to draw/edit the cell
    public override System.Type PropertyType
    {
      get
      {
        return typeof(object); // the larger general form,
        // which we are going to select based on the actual value.
        // This allows us to show X in checkbox if value is false.
        // As opposed to showing blank in a true/false checkbox for
        // true/false/don't care.
      }
    }

    public override object GetEditor(System.Type editorBaseType)
    {
      return null; // Use default editors
    }

    /// <summary>
    /// The two plot style descriptors and FillColumnPropertyDescriptor override this; every other
    /// column stays editable.
    /// </summary>
    public override bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

  }

  /// <summary>
  /// Like each descriptor below it, this forwards reads and writes straight to the same-named
  /// AbstractRecord member with no conversion or check, so whatever object the grid supplies,
  /// including DBNull.Value, reaches the record unchanged.
  /// </summary>
  class IsUsedPropertyDescriptor : LayerPropertyDescriptor
  {
    public IsUsedPropertyDescriptor() : base("IsUsed") { }

    public override object GetValue(object component)
    {
      // A null component throws NullReferenceException; a component that is not an AbstractRecord
      // throws InvalidCastException.
      return ((AbstractRecord)component).IsUsed;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).IsUsed = value;
    }
  }

  class NamePropertyDescriptor : LayerPropertyDescriptor
  {
    public NamePropertyDescriptor() : base("Name") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).Name;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).Name = value;
    }
  }

  class IsFrozenPropertyDescriptor : LayerPropertyDescriptor
  {
    public IsFrozenPropertyDescriptor() : base("IsFrozen") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).IsFrozen;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).IsFrozen = value;
    }
  }

  class IsOnPropertyDescriptor : LayerPropertyDescriptor
  {
    public IsOnPropertyDescriptor() : base("IsOn") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).IsOn;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).IsOn = value;
    }
  }

  class IsLockedPropertyDescriptor : LayerPropertyDescriptor
  {
    public IsLockedPropertyDescriptor() : base("IsLocked") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).IsLocked;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).IsLocked = value;
    }
  }

  class ColorPropertyDescriptor : LayerPropertyDescriptor
  {
    public ColorPropertyDescriptor() : base("Color") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).Color;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).Color = value;
    }
  }

  class LinetypeNamePropertyDescriptor : LayerPropertyDescriptor
  {
    public LinetypeNamePropertyDescriptor() : base("LinetypeName") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).LinetypeName;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).LinetypeName = value;
    }
  }

  class LineWeightPropertyDescriptor : LayerPropertyDescriptor
  {
    public LineWeightPropertyDescriptor() : base("LineWeight") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).LineWeight;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).LineWeight = value;
    }
  }

  class TransparencyPropertyDescriptor : LayerPropertyDescriptor
  {
    public TransparencyPropertyDescriptor() : base("Transparency") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).Transparency;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).Transparency = value;
    }
  }

  class PlotStyleNamePropertyDescriptor : LayerPropertyDescriptor
  {
    /// <summary>
    /// Read once in the constructor, so a later change to the database's PlotStyleMode does not
    /// affect an existing descriptor; a new instance must be built to pick it up.
    /// </summary>
    bool m_readOnly;

    public PlotStyleNamePropertyDescriptor(LayerViewManager mgr)
      : base("PlotStyleName")
    {
      // When the database's PlotStyleMode is true, this column becomes read-only.
      m_readOnly = mgr.CurrentDatabase.PlotStyleMode;
    }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).PlotStyleName;
    }

    public override void SetValue(object component, object value)
    {
      // A write to a read-only column is dropped silently rather than raising an error, so a
      // caller that ignores IsReadOnly still cannot change the plot style name.
      if (!m_readOnly)
      {
        ((AbstractRecord)component).PlotStyleName = value;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return m_readOnly;
      }
    }
  }

  class IsPlottablePropertyDescriptor : LayerPropertyDescriptor
  {
    public IsPlottablePropertyDescriptor() : base("IsPlottable") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).IsPlottable;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).IsPlottable = value;
    }
  }

  class DescriptionPropertyDescriptor : LayerPropertyDescriptor
  {
    public DescriptionPropertyDescriptor() : base("Description") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).Description;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).Description = value;
    }
  }

  class ViewportVisibilityCurrentPropertyDescriptor : LayerPropertyDescriptor
  {
    public ViewportVisibilityCurrentPropertyDescriptor() :
      base("ViewportVisibilityCurrent")
    { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).ViewportVisibilityCurrent;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).ViewportVisibilityCurrent = value;
    }
  }

  class ViewportVisibilityDefaultPropertyDescriptor : LayerPropertyDescriptor
  {
    public ViewportVisibilityDefaultPropertyDescriptor() :
      base("ViewportVisibilityDefault")
    {}

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).ViewportVisibilityDefault;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).ViewportVisibilityDefault = value;
    }
  }

  class ViewportColorPropertyDescriptor : LayerPropertyDescriptor
  {
    public ViewportColorPropertyDescriptor() : base("ViewportColor") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).ViewportColor;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).ViewportColor = value;
    }
  }

  class ViewportLinetypeNamePropertyDescriptor : LayerPropertyDescriptor
  {
    public ViewportLinetypeNamePropertyDescriptor() : base("ViewportLinetypeName") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).ViewportLinetypeName;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).ViewportLinetypeName = value;
    }
  }

  class ViewportLineWeightPropertyDescriptor : LayerPropertyDescriptor
  {
    public ViewportLineWeightPropertyDescriptor() : base("ViewportLineWeight") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).ViewportLineWeight;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).ViewportLineWeight = value;
    }
  }

  class ViewportTransparencyPropertyDescriptor : LayerPropertyDescriptor
  {
    public ViewportTransparencyPropertyDescriptor() : base("ViewportTransparency") { }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).ViewportTransparency;
    }

    public override void SetValue(object component, object value)
    {
      ((AbstractRecord)component).ViewportTransparency = value;
    }
  }

  class ViewportPlotStyleNamePropertyDescriptor : LayerPropertyDescriptor
  {
    bool m_readOnly;
    /// <summary>
    /// Applies the same PlotStyleMode rule as PlotStyleNamePropertyDescriptor, here to the viewport
    /// override column.
    /// </summary>
    public ViewportPlotStyleNamePropertyDescriptor(LayerViewManager mgr)
      : base("ViewportPlotStyleName")
    {
      m_readOnly = mgr.CurrentDatabase.PlotStyleMode;
    }

    public override object GetValue(object component)
    {
      return ((AbstractRecord)component).ViewportPlotStyleName;
    }

    public override void SetValue(object component, object value)
    {
      if (!m_readOnly)
      {
        ((AbstractRecord)component).ViewportPlotStyleName = value;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return m_readOnly;
      }
    }
  }


  /// <summary>
  /// A data-less filler column: it shows an empty cell in every row, cannot be edited and ignores
  /// writes.
  /// </summary>
  class FillColumnPropertyDescriptor : LayerPropertyDescriptor
  {
    public FillColumnPropertyDescriptor() : base("FillColumn") { }

    public override object GetValue(object component)
    {
      // The component is never cast, so this column works for any row object, including null.
      return "";
    }

    public override void SetValue(object component, object value)
    {
      // readonly
    }

    public override bool IsReadOnly
    {
      get
      {
        return true;
      }
    }

    public override object GetEditor(System.Type editorBaseType)
    {
      return null;
    }
  }

  /// <summary>
  /// Implementations may replace current in place; the return value tells the caller whether the
  /// new value differs from the one passed in.
  /// </summary>
  abstract class LayerPropertyEditor
  {
    // Return true if edit made value change
    public abstract bool Edit(
      IWin32Window owner, ref object current);
  }

  /// <summary>
  /// Cycles a boolean cell: a mixed value (DBNull.Value) becomes false, and otherwise the bool is
  /// flipped. For example, true gives false, false gives true and DBNull.Value gives false.
  /// </summary>
  class TriStatePropertyEditor : LayerPropertyEditor
  {
    // Return true if edit made value change
    public override bool Edit(
      IWin32Window owner, ref object current)
    {
      // Any value that is neither DBNull.Value nor a bool throws InvalidCastException on the
      // unboxing cast.
      if (current == System.DBNull.Value)
        current = false;
      else
        current = !(bool)current;

      // Returns true on every successful call, because each branch assigns a different value.
      return true;
    }
  }

  /// <summary>
  /// Leaves the value untouched and always reports no change.
  /// </summary>
  class ReadOnlyPropertyEditor : LayerPropertyEditor
  {
    public override bool Edit(IWin32Window owner, ref object current)
    {
      return false;
    }
  }

  abstract class DialogPropertyEditor : LayerPropertyEditor
  {
    public override bool Edit(
      IWin32Window owner, ref object current)
    {
      // The owner must be a Control; any other IWin32Window throws InvalidCastException here.
      System.Windows.Forms.Control c = (System.Windows.Forms.Control)owner;

      // Release mouse capture before showing dialog
      // or weird control will occur.
      c.Capture = false;

      // The subclass dialog decides the result, so cancelling reports no change.
      return ShowDialog(owner, ref current);
    }

    public abstract bool ShowDialog(
      IWin32Window owner, ref object current);
  }

  class LineWeightPropertyEditor : DialogPropertyEditor
  {
    public override bool ShowDialog(
      IWin32Window owner, ref object valueBeingEdited)
    {
      // A mixed cell opens the dialog at the default line weight.
      LineWeight lw = LineWeight.ByLineWeightDefault;

      if (valueBeingEdited != System.DBNull.Value)
      {
        lw = (LineWeight)valueBeingEdited;
      }

      LineWeightDialog lwd = new LineWeightDialog();

      lwd.LineWeight = lw;
      // ByBlock and ByLayer are not offered, because a layer's own line weight must be a concrete
      // value.
      lwd.IncludeByBlockByLayer = false;

      // On cancel, valueBeingEdited keeps its original object, including DBNull.Value.
      if (lwd.ShowDialog() == DialogResult.OK)
      {
        valueBeingEdited = lwd.LineWeight;
        return true;
      }
      return false;
    }
  }

  class PlotStylePropertyEditor : DialogPropertyEditor
  {
    public override bool ShowDialog(System.Windows.Forms.IWin32Window owner, ref object valueBeingEdited)
    {
      // A mixed cell opens the dialog with a null plot style.
      string plotStyle = null;

      if (valueBeingEdited != System.DBNull.Value)
      {
        plotStyle = (string)valueBeingEdited;
      }

      PlotStyleDialog psd = new PlotStyleDialog();

      // As with line weight, ByBlock and ByLayer are excluded for a layer value.
      psd.IncludeByBlockByLayer = false;
      psd.PlotStyle = plotStyle;

      if (psd.ShowDialog() == DialogResult.OK)
      {
        // The cell receives a string, matching what the plot style descriptors expect for their
        // values.
        valueBeingEdited = (string)psd.PlotStyle;
        return true;
      }
      return false;
    }
  }

  class LinetypePropertyEditor : DialogPropertyEditor
  {
    /// <summary>
    /// Supplied by the constructor; it translates the string names held in linetype cells to and
    /// from the ObjectId values the dialog works with.
    /// </summary>
    private LinetypeCache cache_;

    public LinetypePropertyEditor(LinetypeCache cache)
    {
      cache_ = cache;
    }

    public override bool ShowDialog(System.Windows.Forms.IWin32Window owner, ref object valueBeingEdited)
    {
      ObjectId linetype = ObjectId.Null;

      if (valueBeingEdited != System.DBNull.Value)
      {
        // If the cache has no entry for the name it returns null, and the dialog then opens with
        // ObjectId.Null selected.
        object o = cache_.MapNameToObjectId((string)valueBeingEdited);
        if (o != null)
          linetype = (ObjectId)o;
      }

      // The dialog is shown only while the active document is locked.
      Document doc =
        Application.DocumentManager.MdiActiveDocument;
      DocumentLock dl = null;

      try
      {
        dl = doc.LockDocument();
      }
      catch (System.NullReferenceException)
      {
        // If a dialog is already up, someone else has the lock,
        // and we will get a null reference.  Ignore the exception.
      }

      // Without a lock, no dialog is shown and the value stays unchanged.
      if (dl == null)
        return false;

      LinetypeDialog ltd = new LinetypeDialog();
      DialogResult dr;

      // Disposing the lock at the end of the using block releases it as soon as the dialog closes,
      // before the result is mapped back to a name.
      using (dl)
      {
        ltd.Linetype = linetype;
        ltd.IncludeByBlockByLayer = false;

        dr = ltd.ShowDialog();
      }

      if (dr == DialogResult.OK)
      {
        // The chosen ObjectId is turned back into a name, so the cell keeps holding strings like
        // the other linetype values.
        valueBeingEdited = cache_.MapObjectIdToName(ltd.Linetype);
        return true;
      }
      return false;
    }
  }
}
