/*
 * Shows a popup list of static scene names and reports the user's pick to the rest of the app
 * through App.RaiseEvent. Each constructor fills ListScene once and binds it to
 * listViewStaticScene at 50 units of height per row. The lamp constructor names scenes 1 to 10
 * from one lamp, or lists matching scenes held by other lamps. The other two constructors name
 * scenes 1 to 10 only where every lamp in the network agrees. Selecting a row, tapping the
 * stored-scenes button or tapping Close raises one event and then pops the popup, and
 * StoredSceneAvaiable, fixed at construction, decides which event a selection raises.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace Draderex
{
     [XamlCompilation(XamlCompilationOptions.Compile)]
     public partial class StaticSceneSettingsPopup : Rg.Plugins.Popup.Pages.PopupPage
     {
          private int MAX_STATIC_SCENE = 10;
          /// <summary>
          /// Scratch value for the entry being built in the current loop pass; it is overwritten
          /// for each scene id before being added to ListScene.
          /// </summary>
          private string TemporarySceneName;
          /// <summary>
          /// True only when the lamp constructor ran with ShowStoredScenes, meaning the rows are
          /// other lamps' scenes; OnItemSelected reads it to pick the event type.
          /// </summary>
          private bool StoredSceneAvaiable = false;
          /// <summary>
          /// Holds the most recent event arguments raised by one of the handlers; each handler
          /// builds a fresh instance before raising.
          /// </summary>
          private App.EndOperationEventArgs Event;
          private bool ReturnIdScene = false;

          /// <summary>
          /// Display strings bound to the list view; selection hands the chosen string itself, not
          /// an index, to listeners.
          /// </summary>
          private List<string> ListScene = null;
          #region INITIALIZE POPUP
          /// <summary>
          /// Builds the list from one lamp's first driver, or, with ShowStoredScenes, from other
          /// compatible lamps; ShowMenuStoredScene only controls whether the stored-scenes button
          /// may appear.
          /// </summary>
          public StaticSceneSettingsPopup(LampDetails CurrentLamp, bool IsGroup = false, bool ShowMenuStoredScene = false, bool ShowStoredScenes = false)    //Costruttore
          {
               InitializeComponent();
               lblTitle.Text = AppResources.txtSelectStaticScene.ToUpper();
               btnClose.Text = AppResources.txtClose;
               btnStoredScenes.Text = AppResources.txtStoredScene;
               ListScene = new List<string>();
               StoredSceneAvaiable = ShowStoredScenes;
               // Normal mode always yields exactly ten rows, one per scene id 1 to 10, in id
               // order.
               if (!ShowStoredScenes)
               {
                    for (int i = 1; i <= 10; i++)    //Look for scene inside lamp 
                    {
                         // Every case first sets a fallback name, then a non-group lamp with at
                         // least one driver overrides it with its own name for that id. Groups
                         // always get the numbered resource text. Example: a single lamp whose
                         // driver stores id 2 as "Reading" shows "Reading" on row 2, while id 5,
                         // if absent, shows the txtStaticScene text followed by " 5".
                         switch (i)
                         {
                              case 1:
                                   if (IsGroup)
                                        TemporarySceneName = AppResources.txtStaticScene + " " + i.ToString();
                                   else
                                        TemporarySceneName = AppResources.txtScene_1;
                                   // A lamp with an empty driver list is skipped here, so the
                                   // fallback name stays and ListLampDrivers[0] is never indexed.
                                   if (CurrentLamp.ListLampDrivers.Count != 0)
                                        if (!IsGroup)
                                             //GROUP SHOW ONLY TRANSLATE VALUE
                                             foreach (StaticScene scene in CurrentLamp.ListLampDrivers[0].ListDriverScenes)
                                                  if (scene.BllIdScene == i)
                                                  {
                                                       TemporarySceneName = scene.BllNameScene;
                                                       // Stops at the first scene with a matching id, so if
                                                       // a driver holds duplicate ids the earliest one
                                                       // names the row.
                                                       break;
                                                  }
                                   break;
                              case 2:
                                   if (IsGroup)
                                        TemporarySceneName = AppResources.txtStaticScene + " " + i.ToString();
                                   else
                                        TemporarySceneName = AppResources.txtScene_2;
                                   if (CurrentLamp.ListLampDrivers.Count != 0)
                                        if (!IsGroup)
                                             //GROUP SHOW ONLY TRANSLATE VALUE
                                             foreach (StaticScene scene in CurrentLamp.ListLampDrivers[0].ListDriverScenes)
                                                  if (scene.BllIdScene == i)
                                                  {
                                                       TemporarySceneName = scene.BllNameScene;
                                                       break;
                                                  }
                                   break;
                              case 3:
                                   if (IsGroup)
                                        TemporarySceneName = AppResources.txtStaticScene + " " + i.ToString();
                                   else
                                        TemporarySceneName = AppResources.txtScene_3;

                                   if (CurrentLamp.ListLampDrivers.Count != 0)
                                        if (!IsGroup)
                                             //GROUP SHOW ONLY TRANSLATE VALUE
                                             foreach (StaticScene scene in CurrentLamp.ListLampDrivers[0].ListDriverScenes)
                                                  if (scene.BllIdScene == i)
                                                  {
                                                       TemporarySceneName = scene.BllNameScene;
                                                       break;
                                                  }
                                   break;

                              // Ids 4 to 10 have no dedicated resource string, so the fallback is
                              // the generic text plus the number for both lamps and groups.
                              default:
                                   TemporarySceneName = AppResources.txtStaticScene + " " + i.ToString();

                                   if (CurrentLamp.ListLampDrivers.Count != 0)
                                        if (!IsGroup)
                                             //GROUP SHOW ONLY TRANSLATE VALUE
                                             foreach (StaticScene scene in CurrentLamp.ListLampDrivers[0].ListDriverScenes)
                                                  if (scene.BllIdScene == i)
                                                  {
                                                       TemporarySceneName = scene.BllNameScene;
                                                       break;
                                                  }
                                   break;
                         }
                         ListScene.Add(TemporarySceneName);
                    }
               }
               else
               {
                    // Stored mode lists scenes that other lamps hold, each labelled with its owner
                    // as "name [lamp]", so the row count depends on the network rather than being
                    // ten.
                    foreach (var lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                         // Compatible means a different lamp name, drivers present on both lamps,
                         // and the same device type on each first driver; the count checks come
                         // first so [0] is only read when it exists.
                         if (lamp.LampName != CurrentLamp.LampName && lamp.ListLampDrivers.Count != 0 && CurrentLamp.ListLampDrivers.Count != 0 && lamp.ListLampDrivers[0].BllDeviceType == CurrentLamp.ListLampDrivers[0].BllDeviceType)
                         {
                              foreach (var scene in lamp.ListLampDrivers[0].ListDriverScenes)
                              {
                                   // Ids 1 to 10 are kept; any id of 11 or above is left out of
                                   // the list.
                                   if (scene.BllIdScene < 11)
                                        ListScene.Add(scene.BllNameScene + " [" + lamp.LampName + "]");
                              }
                         }
                    }
               }
               // The button is hidden unless this block finds at least one compatible lamp holding
               // a scene with an id below 11.
               if (ShowMenuStoredScene)
               {
                    foreach (var lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                         if (lamp.LampName != CurrentLamp.LampName
                             && lamp.ListLampDrivers.Count != 0 && CurrentLamp.ListLampDrivers.Count != 0
                             && lamp.ListLampDrivers[0].BllDeviceType == CurrentLamp.ListLampDrivers[0].BllDeviceType
                             && CurrentLamp.ListLampDrivers[0].BllDeviceModel != "DALI")
                         {
                              foreach (var scene in lamp.ListLampDrivers[0].ListDriverScenes)
                              {
                                   if (scene.BllIdScene < 11)
                                   {
                                        btnStoredScenes.IsVisible = true;
                                        // Only leaves the inner scene loop; the outer loop keeps
                                        // going, but the visibility is already set and nothing
                                        // resets it.
                                        break;
                                   }
                              }
                         }
                    }
               }
               listViewStaticScene.ItemsSource = ListScene;
               // Fixed 50 per row, so ten rows request a height of 500.
               listViewStaticScene.HeightRequest = ListScene.Count * 50;
          }
          /// <summary>
          /// Names scenes 1 to 10 by checking every lamp in the network, starting from the three
          /// dedicated resource names for ids 1 to 3. A call with no arguments binds here rather
          /// than to the bool overload, since C# prefers the candidate that needs no default
          /// arguments.
          /// </summary>
          public StaticSceneSettingsPopup()    //Costruttore
          {
               InitializeComponent();
               // Any exception in this block, for example a network lamp with an empty driver list
               // reaching ListLampDrivers[0], is caught and ignored, and in that case ItemsSource
               // is not assigned.
               try
               {
                    lblTitle.Text = AppResources.txtSelectStaticScene.ToUpper();
                    btnClose.Text = AppResources.txtClose;
                    btnStoredScenes.Text = AppResources.txtStoredScene;
                    ListScene = new List<string>();
                    StoredSceneAvaiable = false;
                    for (int i = 1; i <= 10; i++)    //Look for scene inside lamp 
                    {
                         switch (i)
                         {
                              case 1:
                                   TemporarySceneName = AppResources.txtScene_1;
                                   break;
                              case 2:
                                   TemporarySceneName = AppResources.txtScene_2;
                                   break;
                              case 3:
                                   TemporarySceneName = AppResources.txtScene_3;
                                   break;

                              default:
                                   TemporarySceneName = AppResources.txtStaticScene + " " + i.ToString();
                                   break;
                         }
                         int j;
                         string CurrentName = "";
                         // Checked starts true and turns false as soon as one lamp lacks scene i
                         // or holds it under a different name.
                         bool Checked = true;
                         bool Found = false;
                         // The first lamp holding id i sets CurrentName, and every later lamp must
                         // match it. Example: three lamps all naming id 4 "Evening" give
                         // "Evening", but if one calls it "Night" the row falls back to the
                         // txtStaticScene text plus " 4".
                         foreach (LampDetails _currentLamp in App.CurrentConfiguration.GetLampsInNetwork())
                         {
                              Found = false;
                              for (j = 0; j < _currentLamp.ListLampDrivers[0].ListDriverScenes.Count; j++)
                              {
                                   if (_currentLamp.ListLampDrivers[0].ListDriverScenes[j].BllIdScene == i)
                                   {
                                        Found = true;
                                        if (CurrentName == "")
                                             CurrentName = _currentLamp.ListLampDrivers[0].ListDriverScenes[j].BllNameScene;
                                        break;
                                   }
                              }
                              if (Found)
                              {
                                   // Found is only true after the inner loop broke on a match, so
                                   // j still indexes the matching scene here.
                                   if (CurrentName != _currentLamp.ListLampDrivers[0].ListDriverScenes[j].BllNameScene)
                                   {
                                        Checked = false;
                                        break;
                                   }
                              }
                              else
                                   Checked = false;
                         }
                         // With no lamps in the network Checked stays true but CurrentName is
                         // still empty, so the fallback name is kept.
                         if (Checked && CurrentName != "")
                         {
                              TemporarySceneName = CurrentName;
                         }
                         ListScene.Add(TemporarySceneName);
                    }
                    listViewStaticScene.ItemsSource = ListScene;
                    listViewStaticScene.HeightRequest = ListScene.Count * 50;
               }
               catch (Exception)
               {
               }
          }
          /// <summary>
          /// Same network-wide agreement as the parameterless constructor, but every fallback, ids
          /// 1 to 3 included, is the generic numbered text. Its flag is stored in ReturnIdScene,
          /// which nothing else in this class reads.
          /// </summary>
          public StaticSceneSettingsPopup(bool bReturnId = false)    //Costruttore 
          {
               InitializeComponent();
               try
               {
                    ReturnIdScene = bReturnId;
                    lblTitle.Text = AppResources.txtSelectStaticScene.ToUpper();
                    btnClose.Text = AppResources.txtClose;
                    btnStoredScenes.Text = AppResources.txtStoredScene;
                    ListScene = new List<string>();
                    StoredSceneAvaiable = false;
                    for (int i = 1; i <= 10; i++)    //Look for scene inside lamp 
                    {
                         switch (i)
                         {
                              case 1:
                                   TemporarySceneName = AppResources.txtStaticScene + " " + i.ToString();
                                   break;
                              case 2:
                                   TemporarySceneName = AppResources.txtStaticScene + " " + i.ToString();
                                   break;
                              case 3:
                                   TemporarySceneName = AppResources.txtStaticScene + " " + i.ToString();
                                   break;

                              default:
                                   TemporarySceneName = AppResources.txtStaticScene + " " + i.ToString();
                                   break;
                         }

                         int j;
                         string CurrentName = "";
                         bool Checked = true;
                         bool Found = false;
                         foreach (LampDetails _currentLamp in App.CurrentConfiguration.GetLampsInNetwork())
                         {
                              Found = false;
                              for (j = 0; j < _currentLamp.ListLampDrivers[0].ListDriverScenes.Count; j++)
                              {
                                   if (_currentLamp.ListLampDrivers[0].ListDriverScenes[j].BllIdScene == i)
                                   {
                                        Found = true;
                                        if (CurrentName == "")
                                             CurrentName = _currentLamp.ListLampDrivers[0].ListDriverScenes[j].BllNameScene;
                                        break;
                                   }
                              }
                              if (Found)
                              {
                                   if (CurrentName != _currentLamp.ListLampDrivers[0].ListDriverScenes[j].BllNameScene)
                                   {
                                        Checked = false;
                                        break;
                                   }
                              }
                              else
                                   Checked = false;
                         }
                         if (Checked && CurrentName != "")
                         {
                              TemporarySceneName = CurrentName;
                         }
                         ListScene.Add(TemporarySceneName);
                    }
                    listViewStaticScene.ItemsSource = ListScene;
                    listViewStaticScene.HeightRequest = ListScene.Count * 50;
               }
               catch (Exception)
               {
               }
          }
          /// <summary>
          /// Returning true swallows the system back button, so only a selection, the stored-scenes
          /// button or Close can dismiss the popup.
          /// </summary>
          protected override bool OnBackButtonPressed()    //Back button di sistema
          {
               // Return true if you don't want to close this popup page when a back button is pressed
               return true;
          }
          #endregion
          #region EVENTI INTERFACCIA
          /// <summary>
          /// Raises EventSceneStoredPopup when the rows are other lamps' scenes and EventScenePopup
          /// otherwise. The data is the selected display string, so in stored mode it includes the
          /// " [lamp]" suffix.
          /// </summary>
          public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
          {
               if (StoredSceneAvaiable)
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSceneStoredPopup);
               else
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventScenePopup);
               Event.Data = e.SelectedItem;
               // The event is raised before the popup is popped, so listeners run while this page
               // is still on the popup stack.
               App.RaiseEvent(this, Event);
               await Navigation.PopPopupAsync();
          }


          /// <summary>
          /// Reuses EventScenePopup, so listeners can tell this choice from a row selection only by
          /// comparing Data with the txtStoredScene resource text.
          /// </summary>
          private async void OnChooseStoredScenes(object sender, EventArgs e)
          {
               Event = new App.EndOperationEventArgs(App.EnumEventType.EventScenePopup);
               Event.Data = AppResources.txtStoredScene;
               App.RaiseEvent(this, Event);
               await Navigation.PopPopupAsync();
          }

          /// <summary>
          /// Raises EventSceneClosePopup with no Data, letting listeners react to a cancel before
          /// the popup is removed.
          /// </summary>
          private async void OnClose(object sender, EventArgs e)    //Close button
          {
               Event = new App.EndOperationEventArgs(App.EnumEventType.EventSceneClosePopup);
               App.RaiseEvent(this, Event);
               await Navigation.PopPopupAsync();
          }
          #endregion
     }
}
