/*
 * Carries a clip to edit and, optionally, the sibling clips next to it. The one-argument
 * constructor leaves SiblingClips null. Both values are fixed at construction.
 */
using System.Collections.Generic;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  public class EditClipArgs
  {
    public EditClipArgs(ClipViewModel clipToEdit) : this(clipToEdit, null) { }

    public EditClipArgs(ClipViewModel clipToEdit, IEnumerable<ClipViewModel> siblingClips)
    {
      this.clipToEdit = clipToEdit;
      this.siblingClips = siblingClips;
    }

    private ClipViewModel clipToEdit;
    private IEnumerable<ClipViewModel> siblingClips;

    public ClipViewModel ClipToEdit
    {
      get { return clipToEdit; }
    }

    public IEnumerable<ClipViewModel> SiblingClips
    {
      get { return siblingClips; }
    }
  }
}
