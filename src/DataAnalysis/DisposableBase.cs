/*
 * Holds the base class for writers that release their files when disposed. Dispose runs the
 * virtual Cleanup once; a second Dispose does nothing.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Derived classes override Cleanup to release what they hold and call the base Cleanup last.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        #region variables

        /// <summary>
        /// Set by the first Dispose, so Cleanup runs once.
        /// </summary>
        private bool m_Disposed;

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }
            m_Disposed = true;
            Cleanup();
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Releases what the object holds; the base version has nothing to release.
        /// </summary>
        protected virtual void Cleanup()
        {
        }

        #endregion
    }
}
