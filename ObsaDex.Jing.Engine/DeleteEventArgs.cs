/*
 * Event payload holding the list of content documents to delete; the single-document constructor
 * wraps its argument in a new one-item list, so handlers always iterate a list.
 */
using System;
using System.Collections.Generic;

namespace ObsaDex.Jing.Engine
{
	/// <summary>Event args for deleting one or more captures</summary>
	public class DeleteEventArgs : EventArgs
	{
		#region Fields (1)

		protected List<IContentDocument> _documentsToDelete;

		#endregion Fields

		/// <summary>
		/// The given list instance is kept rather than copied, so later changes made to it by the
		/// caller are seen by handlers.
		/// </summary>
		public DeleteEventArgs(List<IContentDocument> documentsToDelete)
		{
			_documentsToDelete = documentsToDelete;
		}

		public DeleteEventArgs(IContentDocument documentsToDelete)
		{
			_documentsToDelete = new List<IContentDocument>();
			_documentsToDelete.Add(documentsToDelete);
		}

		public List<IContentDocument> DocumentsToDelete
		{
			get
			{
				return _documentsToDelete;
			}
			set
			{
				_documentsToDelete = value;
			}
		}
	}
}
