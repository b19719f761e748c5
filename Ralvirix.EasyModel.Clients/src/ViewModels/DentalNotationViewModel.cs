/*
 * Lets the user edit the modifiers on a jaw's tooth spots and whether each spot's gingiva is cut.
 * Setting a modifier takes two commands in order: CmdStartSetModifier stores the target spot in
 * _SetModifierFor, then CmdSetModifier applies a prefab to it and clears it. When IsForDesign is
 * true and the prefab is an Implant, the change goes through the modal ImplantConfiguratorView
 * dialog, which receives a clone and returns the edited implant. The offered prefab list follows
 * AreImplantsEnabled and raises its own change notification when that flag changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using prirotra.DotNet;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment.Mvvm;


namespace Ralvirix.EasyModel.Clients.ViewModels {
    public class DentalNotationViewModel : ViewModelBase, IExposesModel<Jaw>{


          [SuppressMessage("ReSharper", "InconsistentNaming")]
        private Jaw _Data;

        private bool _IsForDesign = false;


        /// <summary>
        /// Computed on every read: all catalogue prefabs while implants are enabled, otherwise
        /// every prefab that is not an Implant. It has no backing field, so OnPropertyChanged
        /// raises its notification.
        /// </summary>
        public IEnumerable<ToothSpotModifierBase> AvailableToothSpotModifier
        {
            get
            {
                if(AreImplantsEnabled)
                {
                    return Catalogue.ToothSpotModifierPrefabs;
                }
                else
                {
                    return Catalogue.ToothSpotModifierPrefabs.Where(
                        (t) => !(t is Implant)
                    );
                }
            }
        }


        public bool AreImplantsEnabled { get => _AreImplantsEnabled; set => SetProperty(ref _AreImplantsEnabled, value); }
        private bool _AreImplantsEnabled = true;



        public Jaw Model
        {
            get => _Data;
            set { SetProperty(ref _Data, value);   }
        }

        /// <summary>
        /// Only when true does picking an Implant prefab open the configurator dialog; otherwise
        /// the prefab is cloned as is.
        /// </summary>
        public bool IsForDesign
        {
            get => _IsForDesign;
            set { SetProperty(ref _IsForDesign, value);   }
        }



        DelegateCommand<ToothSpot> _CmdCutGingiva;
        public DelegateCommand<ToothSpot> CmdCutGingiva => _CmdCutGingiva ?? (_CmdCutGingiva = new DelegateCommand<ToothSpot>(ExecCmdCutGingiva));


        DelegateCommand<ToothSpot> _CmdKeepGingiva;
        public DelegateCommand<ToothSpot> CmdKeepGingiva => _CmdKeepGingiva ?? (_CmdKeepGingiva = new DelegateCommand<ToothSpot>(ExecCmdKeepGingiva));


        DelegateCommand<ToothSpot> _CmdStartSetModifier;
        public DelegateCommand<ToothSpot> CmdStartSetModifier => _CmdStartSetModifier ?? (_CmdStartSetModifier = new DelegateCommand<ToothSpot>(ExecCmdStartSetModifier));
        /// <summary>
        /// Target spot between CmdStartSetModifier and CmdSetModifier; it is reset to null once a
        /// modifier has been applied.
        /// </summary>
        private ToothSpot _SetModifierFor = null;
        private void ExecCmdStartSetModifier(ToothSpot obj)
        {
            _SetModifierFor = obj;
        }



        DelegateCommand<ToothSpotModifierBase> _CmdSetModifier;
        public DelegateCommand<ToothSpotModifierBase> CmdSetModifier => _CmdSetModifier ?? (_CmdSetModifier = new DelegateCommand<ToothSpotModifierBase>(ExecCmdSetModifier));
        /// <summary>
        /// Removes the spot's current modifier first, then adds the new one. For example, if an
        /// implant is replaced with a new implant and the dialog is cancelled, RunImplantDialogue
        /// returns the old implant, and it is added back.
        /// </summary>
        void ExecCmdSetModifier(ToothSpotModifierBase pPrefab)
        {
            try
            {
                // The spot must already be chosen through CmdStartSetModifier.
                ErrorHandling.Require(_SetModifierFor, nameof(_SetModifierFor));

                var lOldModifier = _SetModifierFor.Modifier;
                if (lOldModifier != null)
                {
                    Model.RemoveToothSpotModifier(_SetModifierFor.Modifier, _SetModifierFor);

                }

                ToothSpotModifierBase lNewModifier = null;
                if (pPrefab is Implant && IsForDesign)
                {
                    lNewModifier = RunImplantDialogue(lOldModifier as Implant, pPrefab);
                }
                else
                {
                    // Cloning gives each spot its own instance, so catalogue prefabs are never
                    // attached to a spot.
                    lNewModifier = pPrefab.Clone();
                }

                // A null result from the dialog path falls back to the removed modifier. If the
                // spot had none, nothing is added and the spot stays empty.
                lNewModifier = lNewModifier ?? lOldModifier;
                if (lNewModifier != null)
                {
                    Model.AddToothSpotModifier(lNewModifier, _SetModifierFor);
                }

                _SetModifierFor = null;
                
            }
            catch (Exception e)
            {
                e.DealMessageError();
            }
        }



        DelegateCommand<ToothSpot> _CmdRemoveModifier;
        public DelegateCommand<ToothSpot> CmdRemoveModifier => _CmdRemoveModifier ?? (_CmdRemoveModifier = new DelegateCommand<ToothSpot>(ExecCmdRemoveModifier));
        void ExecCmdRemoveModifier(ToothSpot obj)
        {
            Model.RemoveToothSpotModifier(obj.Modifier, obj);
        }




        /// <summary>
        /// Both gingiva commands write straight to the spot passed as the command parameter; the
        /// model is not involved.
        /// </summary>
        void ExecCmdCutGingiva(ToothSpot obj)
        {
            obj.CutGingiva = true;
        }

        void ExecCmdKeepGingiva(ToothSpot obj)
        {
            obj.CutGingiva = false;
        }



        protected IDialogService _DialogService;
        public DentalNotationViewModel(IDialogService dialogService)
        {
            _DialogService = dialogService;
        }


        /// <summary>
        /// Returns the implant to place, or pCurrent when the dialog does not end with OK. An
        /// existing implant is cloned so that it can be edited, otherwise the prefab is. The dialog
        /// edits only the clone, so the original stays unchanged until the caller swaps it in.
        /// </summary>
        protected Implant RunImplantDialogue(Implant pCurrent, ToothSpotModifierBase pPrefab)
        {
            Implant tOut = null;
            try
            {
                ErrorHandling.Require(pPrefab is Implant, "pPrefab is Implant");

                if (pCurrent == null)
                {
                    tOut = pPrefab.Clone() as Implant;
                }
                else
                {
                    tOut = pCurrent.Clone() as Implant;
                }

                var lParameters = new DialogParameters();

                lParameters.Add(ImplantConfiguratorViewModel.PARAMETER_IMPLANT, tOut);
                // Passes the spot being edited, so this must run while _SetModifierFor is still
                // set, as it is inside ExecCmdSetModifier.
                lParameters.Add(ImplantConfiguratorViewModel.PARAMETER_TOOTH_SPOT, _SetModifierFor);

                // Prism shows this dialog modally, so the callback has already assigned tOut by
                // the time ShowDialog returns and tOut is returned.
                _DialogService.ShowDialog("ImplantConfiguratorView", lParameters, (pResult) =>
                {
                    if(pResult?.Result == ButtonResult.OK)
                    {
                        try
                        {
                            ErrorHandling.Require(
                                pResult.Parameters.TryGetValue(ImplantConfiguratorViewModel.PARAMETER_IMPLANT, out tOut),
                                "get PARAMETER_IMPLANT result");
                        }
                        catch (Exception e)
                        {
                            e.DealMessageError();
                        }
                    }
                    else
                    {
                        // Cancel, or a null result from a dialog that failed to open, returns the
                        // original implant, which may be null for a spot that had none.
                        tOut = pCurrent;
                    }
                });
            }
            catch (System.Exception e)
            {
                e.DealMessageError();
            }

            return tOut;
        }


        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            if (args.PropertyName == nameof(AreImplantsEnabled))
            {
                RaisePropertyChanged(nameof(AvailableToothSpotModifier));
            }
        }

    }
}
