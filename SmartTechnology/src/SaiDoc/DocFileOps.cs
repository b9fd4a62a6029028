namespace SaiDoc
{
	using System.Windows.Forms;

	/// <summary>
	/// The file commands of a document: new, open, save, save as and close, with their dialogs
	/// and the offer to save unsaved changes.
	/// </summary>
	public static class DocFileOps
	{
		public static void		New(Document doc)
		{
			if (!OfferToSave(doc))
				return;

			doc.NewData();
			doc.Title.Path = null;
			doc.Title.IsDirty = false;
			doc.OnNewDoc();
		}

		public static void		Open(Document doc)
		{
			if (!OfferToSave(doc))
				return;

			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = doc.FileFilter;
				dialog.InitialDirectory = doc.InitialDirectory;
				if (dialog.ShowDialog(doc.Owner) != DialogResult.OK)
					return;

				doc.File.Open(dialog.FileName);
			}
			doc.OnNewDoc();
		}

		/// <summary>Saves to the document's file, or asks for one when it has none; true when saved.</summary>
		public static bool		Save(Document doc)
		{
			if (!doc.Title.HasTitle)
				return SaveAsFile(doc);

			SaveTo(doc, doc.Title.Path);
			return true;
		}

		public static void		SaveAs(Document doc)
		{
			SaveAsFile(doc);
		}

		/// <summary>Offers to save unsaved changes; false when the user cancels.</summary>
		public static bool		Close(Document doc)
		{
			return OfferToSave(doc);
		}

		private static bool		SaveAsFile(Document doc)
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = doc.FileFilter;
				dialog.DefaultExt = doc.DefaultExtension;
				dialog.InitialDirectory = doc.InitialDirectory;
				if (dialog.ShowDialog(doc.Owner) != DialogResult.OK)
					return false;

				SaveTo(doc, dialog.FileName);
				return true;
			}
		}

		private static void		SaveTo(Document doc, string path)
		{
			doc.OnSavingDoc(path);
			doc.File.Save(path);
		}

		private static bool		OfferToSave(Document doc)
		{
			if (!doc.Title.IsDirty)
				return true;

			string name = doc.Title.HasTitle ? System.IO.Path.GetFileNameWithoutExtension(doc.Title.Path) : ProfileEditorForms.Localize.Untitled;
			DialogResult answer = MessageBox.Show(doc.Owner, "Do you want to save the changes to " + name + "?",
				ProfileEditorForms.Localize.Profile, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

			if (answer == DialogResult.Cancel)
				return false;
			if (answer == DialogResult.Yes)
				return Save(doc);
			return true;
		}
	}
}
