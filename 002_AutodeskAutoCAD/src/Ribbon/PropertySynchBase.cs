namespace Autodesk.AutoCAD.Ribbon
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Data;

    /// <summary>
    /// The base class for the custom binding extension to provide value.
    /// </summary>
    internal abstract class PropertySynchBase
    {
        private BindingBase mBinding;
        private object mPropertyInfo;
        private List<WeakReference> mHookedObjects = new List<WeakReference>();
        public abstract object ProvideValue(System.IServiceProvider serviceProvider);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="targetObj">The object to be chained or attached for synchronization.</param>
        /// <param name="targetProperty">The property which will be set.</param>
        /// <param name="binding">Our CustomBinding</param>
        protected PropertySynchBase(object targetObj, object targetProperty, BindingBase binding)
        {
            mBinding = binding;
            mPropertyInfo = targetProperty;
            AddHookedTarget(targetObj);
            SetForClonableObject(targetObj as INotifyObjectCloned);
        }

        /// <summary>
        /// Add into our collection
        /// </summary>
        /// <param name="targetObj">The object may be contained in our ribbon.
        /// It can be null, in that case we will do the job anyway,
        /// but we will not hook the ''Cloneness'' from ribbon.</param>
        /// <returns>True if targetObj is added, False otherwise.</returns>
        private bool AddHookedTarget(object targetObj)
        {
            if (null == targetObj)
            {
                return false;
            }
            
            mHookedObjects.Add(new WeakReference(targetObj));
            return true;
        }

        /// <summary>
        /// The common interface to access the Binding object.
        /// </summary>
        protected BindingBase Binding
        {
            get { return mBinding; }
        }

        /// <summary>
        /// The common interface to access the saved property.
        /// </summary>
        protected object Property
        {
            get { return mPropertyInfo; }
        }

        protected delegate void OnTraversingActive<TArgs>(object targetObject, TArgs args);

        /// <summary>
        /// Traverse HookedObjects
        /// </summary>
         /// <typeparam name="TArgs">Arguments type</typeparam>
         /// <param name="onTraversingCallBack">The callback for the traversing object</param>
         /// <param name="args">Arguments for the callback</param>
        protected void TraverseHookedObjects<TArgs>(OnTraversingActive<TArgs> onTraversingCallBack, TArgs args)
        {
            List<object> existingObjSet = new List<object>();
            int nCount = mHookedObjects.Count;
            for (int index = nCount - 1; index >= 0; index--)
            {
                WeakReference wr = mHookedObjects[index];
                object target = wr.Target;
                if (null != target)
                {
                    if (!existingObjSet.Exists(o => ReferenceEquals(o, target)))
                    {
                        existingObjSet.Add(target);

                        // Users decide what values assigned to the objects, 
                        // global or beside, where all the objects are chained.
                        onTraversingCallBack(target, args);
                        continue;
                    }
                }

                // If not alive or already existing, remove it.
                mHookedObjects.RemoveAt(index);
            }
        }

        /// <summary>
        /// To hook cloneness of its chained object.
        /// </summary>
        public virtual void OnObjectCloned(ObjectClonedEventArgs e)
        {
        }

        /// <summary>
        /// To setup for hooking the object clone event.
        /// The very first object is the targetobjet we took. 
        /// For first object, if it supports cloneness, we hook it from this stage.
        /// Following objects maybe cloned, so we hook from OjbectCloned.
        /// </summary>
        private void SetForClonableObject(INotifyObjectCloned iNOC)
        {
            if (null != iNOC)
            {
                iNOC.ObjectCloned +=
                    new System.EventHandler<ObjectClonedEventArgs>(this.ObjectCloned);
            }
        }

        /// <summary>
        /// Use this to support the nested binding definitions.
        /// Will chain the necessary binding definitions into the one from when cloning happens.
        /// </summary>
        private void ObjectCloned(object sender, ObjectClonedEventArgs e)
        {
            OnObjectCloned(e);
            
            // Add the valid target into the active tracking list
            if (null != e && null != e.Target &&
                AddHookedTarget(e.Target))
            {
                // And start to hook its cloneness.
                // Obviously, not all the objects support cloneness, 
                // but it can be done dynamically.
                SetForClonableObject(e.Target as INotifyObjectCloned);
            }
        }
    }
}
