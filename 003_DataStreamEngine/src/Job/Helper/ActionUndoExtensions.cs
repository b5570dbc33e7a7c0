/*
 * Finds the job rule element that an undo entry refers to. Only property-change entries and
 * container-add entries are handled; any other entry, or one with no match, yields null.
 */
using System;
using System.Linq;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.UndoAction;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace DataStream.Engine.Job.Helper
{
    // ActionUndo Extensions
    public static class ActionUndoExtensions
    {
        #region Helper Methods -----------------------------------------------
        /// <summary>
        /// The element to which the undo action relates
        /// </summary>
        /// <param name="undoAction"></param>
        /// <returns></returns>
        public static IJobRuleElement GetElement(this IActionUndo undoAction)
        {
            UndoElementProperty iUndoElementProperty = undoAction as UndoElementProperty;
            if (iUndoElementProperty!=null)
            {
                // A property entry resolves through its element's last element. If that is null,
                // the container-add check that follows fails for this type, so the method returns
                // null.
                IJobRuleElement jobRule = iUndoElementProperty.JobRuleElement.GetLastElement();
                if (jobRule!=null)
                {
                    return jobRule;
                }
            }

            // from update action
            UndoContainerAdd iUndoContainerAdd = undoAction as UndoContainerAdd;
            if (iUndoContainerAdd != null)
            {
                IJobRuleElement jobRule = iUndoContainerAdd.Container.GetLastElement();
                if (jobRule != null)
                {
                    return jobRule;
                }

                // fall back
                int iIndex = iUndoContainerAdd.Index;
                // The fallback clamps the recorded index into the container's current range. Index
                // 5 with 3 items picks item 2, and index -1 picks item 0. An empty container gives
                // -1, so nothing is read.
                iIndex = Math.Max(iIndex, 0);
                iIndex = Math.Min(iIndex, iUndoContainerAdd.Container.Count - 1);
                if (iIndex>=0)
                {
                    jobRule = iUndoContainerAdd.Container[iIndex];
                    if (jobRule != null)
                    {
                        return jobRule;
                    }
                }
            }
            return null;
        }
        #endregion -------------------------------------------------
    }
}
