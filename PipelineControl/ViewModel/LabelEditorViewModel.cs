/*
 * Manages a folder of label files, one file per label named after the label with a ".label"
 * extension, and tracks the one label being edited. The list of names comes from the main window
 * model, while reads, writes, renames and deletes go straight to disk through
 * LabelNameToLabelFilePath. Switching the selection, creating a label and closing the editor all
 * write the current label back with SaveLabel before moving on, so edits made through
 * LabelViewModel reach disk without an explicit save. Rename problems are reported by passing a
 * CantRenameLabelError to FireDisplayDialog.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obratia.Soa.Vocabulary;
using File = System.IO.File;

#endregion

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  internal class LabelEditorViewModel : BaseViewModel
  {
    public LabelEditorViewModel(MainWindowViewModel mainWindowViewModel)
    {
      this.mainWindowViewModel = mainWindowViewModel;
    }

    public ICommand ChooseLabelFolder
    {
      get
      {
        if (this.chooseLabelFolder == null)
        {
          // The command takes no parameter and has no can-execute check, so it is always enabled.
          this.chooseLabelFolder = new RelayCommand(param => this.OnChooseFolder());
        }
        return this.chooseLabelFolder;
      }
    }

    public ICommand DeleteCommand
    {
      get
      {
        if (deleteCommand == null)
        {
          // Enabled only while a label is selected; WPF requeries this through the second
          // delegate.
          deleteCommand = new RelayCommand(param => OnDeleteCommand(), param => OnCanDeleteCommand());
        }
        return deleteCommand;
      }
    }

    private bool OnCanDeleteCommand()
    {
      return SelectedLabel != null;
    }

    private void OnDeleteCommand()
    {
      // The position is taken from the list as it was before the delete, so the selection can move
      // to the neighbour that takes its place.
      List<string> labelNames = LabelFiles.ToList();
      string oldNameFilePath = LabelNameToLabelFilePath(SelectedLabelFile);
      if (!string.IsNullOrEmpty(oldNameFilePath) && File.Exists(oldNameFilePath))
      {
        int deletedIndex = labelNames.IndexOf(SelectedLabelFile);

        // Delete from disk.
        File.Delete(oldNameFilePath);
        // The list is read again after the delete, and the old index is clamped to the new last
        // entry. For example, deleting the third of three labels leaves a count of 2, so index 2
        // becomes 1. If the list is now empty the index is -1 and the selection is left alone.
        labelNames = LabelFiles.ToList();
        int nextSelectedFileIndex = deletedIndex;
        if (nextSelectedFileIndex >= labelNames.Count)
        {
          nextSelectedFileIndex = labelNames.Count - 1;
        }

        if (nextSelectedFileIndex >= 0 && nextSelectedFileIndex < labelNames.Count)
        {
          SelectedLabelFile = Path.GetFileNameWithoutExtension(labelNames[nextSelectedFileIndex]);
        }
      }
      OnPropertyChanged("LabelFiles");
    }

    public ICommand NewCommand
    {
      get
      {
        if (newCommand == null)
        {
          newCommand = new RelayCommand(param => OnNewCommand(), param => OnCanNewCommand());
        }
        return newCommand;
      }
    }

    private bool OnCanNewCommand()
    {
      return true;
    }

    private void OnNewCommand()
    {
      if (OnCanNewCommand())
      {
        // The new label is written at once, so it gets a file and appears in LabelFiles before it
        // is selected.
        Label newLabel = MakeNewLabel();
        SaveLabel(newLabel, false);

        OnPropertyChanged("LabelFiles");
        // We must re-calculate the new default label file name since we want to display that as well.
        SelectedLabel = newLabel;
      }
    }

    /// <summary>
    /// Tidies the label before writing it. Parameters with no value type or no name are dropped,
    /// and boolean parameters with no value get false. A label left with no parameters gets a
    /// placeholder, so a saved file always holds at least one. LabelFiles is announced only for a
    /// new file or when forceSave is set.
    /// </summary>
    public void SaveLabel(Label label, bool forceSave)
    {
      if (label != null)
      {
        string labelFolder = Obratia.Soa.Application.Pipeline.Properties.Settings.Default.LabelsDirectory;
        if (!Directory.Exists(labelFolder))
        {
          Directory.CreateDirectory(labelFolder);
        }

        FileInfo labelFile = new FileInfo(LabelNameToLabelFilePath(label.Name));

        bool isNew = !labelFile.Exists;

        // Remove any parameters that have no type or no name.
        List<Parameter> invalidParameters = new List<Parameter>();
        foreach (Parameter parameter in label.Parameters)
        {
          if (parameter.ValueType == null || string.IsNullOrEmpty(parameter.Name))
          {
            invalidParameters.Add(parameter);
          }
          if (parameter.TypeCode == Obratia.Soa.Vocabulary.TypeCode.Boolean && parameter.Value == null)
          {
            parameter.Value = false;
          }
        }
        foreach (Parameter p in invalidParameters)
        {
          label.Parameters.Remove(p);
        }
        if (label.Parameters.Count == 0) // add place holde parameter
        {
          Parameter p = label.AddParameter(Guid.NewGuid(), typeof (string));
          p.Name = LabelViewModel.GenerateUniqueParameterName(label);
        }
        label.Serialize(labelFile);
        if (isNew || forceSave)
        {
          OnPropertyChanged("LabelFiles");
        }
      }
    }

    private void OnChooseFolder()
    {
      FireDisplayDialog(null);
    }

    public string LabelFolder
    {
      get
      {
        string labelFolder = Obratia.Soa.Application.Pipeline.Properties.Settings.Default.LabelsDirectory;
        // An unset folder setting is replaced by an "Obratia" folder under the user's application
        // data and stored back, so later reads of the setting see the same path.
        if (null == labelFolder || "" == labelFolder)
        {
          labelFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                     "Obratia");
          Obratia.Soa.Application.Pipeline.Properties.Settings.Default.LabelsDirectory = labelFolder;
        }
        return labelFolder;
      }
      set
      {
        if (Obratia.Soa.Application.Pipeline.Properties.Settings.Default.LabelsDirectory != value)
        {
          Obratia.Soa.Application.Pipeline.Properties.Settings.Default.LabelsDirectory = value;
          OnPropertyChanged("LabelFolder");
          OnPropertyChanged("LabelFiles");
        }
      }
    }

    public IEnumerable<string> LabelFiles
    {
      get
      {
        var theLabels = mainWindowViewModel.Model.labelFiles;
        // Names are shown without their extension; the other members turn them back into paths
        // with LabelNameToLabelFilePath.
        return theLabels.Select(l => Path.GetFileNameWithoutExtension(l));
      }
    }

    private Label SelectedLabel
    {
      get { return selectedLabel; }
      set
      {
        // Before the selection changes, the outgoing label is saved, but only if its file still
        // exists. This stops a just-deleted label from being written again.
        if (selectedLabel != value)
        {
          if (selectedLabel != null)
          {
            if (File.Exists(LabelNameToLabelFilePath(selectedLabel.Name)))
            {
              SaveLabel(selectedLabel, false);
            }
          }
          selectedLabel = value;
          OnPropertyChanged("SelectedLabel");
          OnPropertyChanged("SelectedLabelFile");
          OnPropertyChanged("SelectedLabelViewModel");
        }
      }
    }

    public LabelViewModel SelectedLabelViewModel
    {
      get
      {
        // A new LabelViewModel is built on every read, wrapping the selected Label itself rather
        // than a copy.
        LabelViewModel lvm = null;
        if (SelectedLabel != null)
        {
          lvm = new LabelViewModel(SelectedLabel, this);
        }
        return lvm;
      }
    }

    public string SelectedLabelFile
    {
      get
      {
        string labelDescription = string.Empty;
        if (SelectedLabel != null)
        {
          labelDescription = SelectedLabel.Name;
        }
        return labelDescription;
      }
      set
      {
        // Selection is by name. A missing file clears the selection. A file that cannot be
        // deserialized is replaced in memory by a fresh label of that name with one string
        // parameter, and nothing is written to disk here.
        string label = LabelNameToLabelFilePath(value);
        if (File.Exists(label))
        {
          try
          {
            SelectedLabel = Document.Deserialize(typeof(Label), new FileInfo(label)) as Label;
          }
          catch (Exception)
          {
            SelectedLabel = new Label();
            SelectedLabel.Name = value;
            Parameter o = new Parameter(Guid.NewGuid(), typeof(string));
            o.Name = "Parameter-000";
            SelectedLabel.Parameters.Add(o);
          }
        }
        else
        {
          SelectedLabel = null;
        }
        OnPropertyChanged("SelectedLabelFile");
      }
    }

    public bool RenameLabel(string labelToRename, string newName)
    {
      bool result = false;
      try
      {
        // CanRenameLabel shows its own error dialog, so a refused rename simply returns false
        // here.
        if (CanRenameLabel(labelToRename, newName))
        {
          string oldLabelPath = LabelNameToLabelFilePath(labelToRename);
          var label = Document.Deserialize(typeof(Label), new FileInfo(oldLabelPath)) as Label;
          label.Name = newName;
          // The new file is written before the old one is removed; an exception leaves the old file
          // in place, and the method returns false.
          string newLabelPath = LabelNameToLabelFilePath(newName);
          label.Serialize(new FileInfo(newLabelPath));
          if (!string.Equals(oldLabelPath, newLabelPath, StringComparison.OrdinalIgnoreCase))
          {
            File.Delete(oldLabelPath);
          }
          else
          {
            // A change of case only: the write above went to the same file, so it is renamed.
            File.Move(oldLabelPath, newLabelPath);
          }
          result = true;
          OnPropertyChanged("LabelFiles");
          SelectedLabel = label;
        }
      }
      catch (Exception)
      {
        // Pretty much anything can go wrong here in renaming.
      }
      return result;
    }

    public void Closed()
    {
      if (SelectedLabel != null && File.Exists(LabelNameToLabelFilePath(SelectedLabel.Name)))
      {
        SaveLabel(SelectedLabel, false);
      }
      mainWindowViewModel.LabelEditorViewModel = null;
    }

    /// <summary>
    /// Checks are made in order, and only the first failure is reported: first the duplicate name,
    /// then the file name rules.
    /// </summary>
    private bool CanRenameLabel(string labelToRename, string newName)
    {
      string errorReason = string.Empty;
      bool canRename = true;

      // The query counts existing names equal to newName, using a case-sensitive comparison. A
      // count of zero lets the file name checks run; any match selects the duplicate-name message.
      bool isDuplicate = (from name in LabelFiles where name == newName select name).ToList().Count == 0;
      if (!isDuplicate)
      {
        // The new name is a duplicate
        errorReason = Properties.Resources.DuplicateLabelName;
      }
      else
      {
        Pipeline.FilenameValidator validator = new Pipeline.FilenameValidator();
        // The extension is appended so that the validator's length and character rules apply to
        // the real file name. The failure reasons are tried in turn: invalid characters, empty,
        // then too long.
        if (!validator.Validate(newName + ".label"))
        {
          if (validator.HasInvalidChars)
          {
            errorReason = Properties.Resources.IllegalCharsError;
          }
          else if (validator.IsNullOrEmpty)
          {
            errorReason = Properties.Resources.LabelFileNameEmptyError;
          }
          else if (validator.IsPastMaxLength)
          {
            errorReason = Properties.Resources.FileNamePastMaxLengthError;
          }
        }
      }

      if (!string.IsNullOrEmpty(errorReason))
      {
        // We have an error that cannot be overridden.
        CantRenameLabelError errorDialog = new CantRenameLabelError();
        errorDialog.Reason = errorReason;
        FireDisplayDialog(errorDialog);
        canRename = false;
      }
      return canRename;
    }

    /// <summary>
    /// Produces a label that is not yet saved, with one string parameter named "Parameter-000".
    /// </summary>
    private Label MakeNewLabel()
    {
      Label label = new Label();
      // Pick the first unnamed label name that has no file on disk yet.
      int unnamedLabelCount = 1;
      string filePath;
      string fileName;
      do
      {
        // The counter is formatted with "D3". If Unnamed-001 and Unnamed-002 already have files,
        // the loop settles on Unnamed-003; past 999 the names simply grow to four digits.
        fileName = string.Format("{0}", string.Format("Unnamed-{0}", unnamedLabelCount++.ToString("D3")));
        filePath = LabelNameToLabelFilePath(fileName);
      } while (File.Exists(filePath));
      label.Name = fileName;
      Parameter parameter = new Parameter(Guid.NewGuid(), typeof (string));
      parameter.Name = "Parameter-000";
      label.Parameters.Add(parameter);
      return label;
    }

    /// <summary>
    /// A null or empty name yields an empty path. File.Exists returns false for an empty path, so
    /// callers treat it as a missing file.
    /// </summary>
    private string LabelNameToLabelFilePath(string labelName)
    {
      string labelFilePath = string.Empty;
      if (!string.IsNullOrEmpty(labelName))
      {
        labelFilePath = Path.Combine(Obratia.Soa.Application.Pipeline.Properties.Settings.Default.LabelsDirectory, labelName + ".label");
      }
      return labelFilePath;
    }

    private MainWindowViewModel mainWindowViewModel;

    private ICommand chooseLabelFolder;

    private ICommand newCommand;

    private ICommand deleteCommand;

    private Label selectedLabel;
  }

  /// <summary>
  /// Carries the message chosen in CanRenameLabel to whatever handles FireDisplayDialog.
  /// </summary>
  public class CantRenameLabelError
  {
    public CantRenameLabelError()
    {
    }

    public string Reason { get; set; }
  }
}
