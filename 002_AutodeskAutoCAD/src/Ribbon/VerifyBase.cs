namespace Autodesk.AutoCAD.Ribbon
{
    using Autodesk.AutoCAD.Internal;

    internal class VerifyBase
    {
        private IValue mSource;
        private bool mVerifyNot;

        protected VerifyBase(IValue iv, bool bVerifyNot)
        {
            DebugUtil.Assert(iv != null);
            mSource = iv;
            mVerifyNot = bVerifyNot;
        }

        protected object VerifySource(string str)
        {
            bool bRet = this.VerifyValue(str);
            if (mVerifyNot)
            {
                bRet = !bRet;
            }
            if (bRet)
            {
                return mSource;
            }
            return null;
        }

        protected bool VerifyValue(string str)
        {
            if (mSource.Value == null)
            {
                return str.Equals("null", System.StringComparison.CurrentCultureIgnoreCase);
            }
            else if (mSource.Value is string)
            {
                return str.Equals(mSource.Value as string, System.StringComparison.CurrentCultureIgnoreCase);
            }
            else
            {
                return str.Equals(mSource.Value.ToString(), System.StringComparison.CurrentCultureIgnoreCase);
            }
        }
    }

    internal class VerifyChecker : VerifyBase
    {
        /// <summary>
        /// Verify checker constructor.
		/// Check the two causes:
		/// One is to verify equality of iv.Value with supplied string, the other one is to NOT verify 
        /// </summary>
        /// <param name="iv">The IValue through which we will examine its Value property.</param>
        /// <param name="bVerifyNot">
		/// Indicates that the match result for the equality checking will be opposite to what's analyzed, that means, 
		/// when it's 'true', it fails and vice-versa.
		/// </param>
        public VerifyChecker(IValue iv, bool bVerifyNot)
            : base(iv, bVerifyNot)
        {
        }

        /// <summary>
        /// Main class interface which takes a string in [] syntax.
        /// </summary>
        /// <param name="str">The string used for verifying.</param>
        /// <returns>The IValue itself when matches, null when doesn't match.</returns>
        public object this[string str]
        {
            get
            {
                return base.VerifySource(str);
            }
        }
    }

    /// <summary>
	/// To check the IValue for equality, very basis, but simple approach.
    /// </summary>
    internal class EqualityChecker : VerifyBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iv">The IValue through which we will examine its Value property.</param>
        /// <param name="bVerifyNot">
		/// Indicates that the match result for the equality checking will be opposite to what's analyzed, that means, 
		/// when it's 'true', it fails and vice-versa.
		/// </param>
        public EqualityChecker(IValue iv, bool bVerifyNot) : base(iv, bVerifyNot)
        {
        }

        /// <summary>
        /// Interface used to check the equality.
        /// </summary>
        /// <param name="str">The string used for verifying.</param>
        /// <returns>True if matches, False otherwise.</returns>
        public bool this[string str]
        {
            get
            {
                return (null != base.VerifySource(str));
            }
        }
    }
}
