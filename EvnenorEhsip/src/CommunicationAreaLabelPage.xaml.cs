/*
 * Lets the user pick one area label for a communication using switches bound to selectable
 * standards. Toggling a switch rebuilds the communication's AreaLabels from that item and switches
 * off every other selected standard, so at most one stays on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evnenor.Ehsip.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class CommunicationAreaLabelPage : CommunicationAreaLabelBase
  {
    /// <summary>
    /// Blocks re-entry while other switches are being cleared, since their Toggled events call this
    /// handler again.
    /// </summary>
    private bool isSwitchLoop = false;

    public CommunicationAreaLabelPage()
    {
      InitializeComponent();
    }

    public CommunicationAreaLabelPage(Communication comm, List<SelectableEntity<EhsStandard>> selectedAreas, Action<Communication, List<SelectableEntity<EhsStandard>>> callback = null) : this()
    {
      ViewModel.EhsStandard = selectedAreas;
      ViewModel.Communication = comm;
    }

    public void OnItemToggled(object sender, EventArgs e)
    {
      if (isSwitchLoop)
        return;
      var switchIsToggledElement = (Switch)sender;
      var itemSelected = switchIsToggledElement.BindingContext as SelectableEntity<EhsStandard>;
      var selectedItemId = itemSelected.Entity.Id;
      
      // Replaced on each toggle, so it holds only the toggled item, or nothing when it was
      // switched off.
      ViewModel.Communication.AreaLabels = new List<EhsStandard>();
      var item = ViewModel.EhsStandard.FirstOrDefault(x => x == itemSelected);
      if (item != null && item.IsSelected)
      {
        ViewModel.Communication.AreaLabels.Add(item.Entity);
        isSwitchLoop = true;
      }

      var standards = ViewModel.EhsStandard;
      for (var idx = 0; idx < standards.Count; idx++)
      {
        // Example: switching on standard 3 while 1 is on turns 1 off.
        if (standards[idx].Entity.Id != selectedItemId && standards[idx].IsSelected  ) {
          ViewModel.EhsStandard[idx].IsSelected = false;
        }
      }

      isSwitchLoop = false;
    }
  }

  public class CommunicationAreaLabelBase : Evnenor.MobileCore.BaseContentPage<ViewModels.CommunicationAreaLabelViewModel> { }
}
