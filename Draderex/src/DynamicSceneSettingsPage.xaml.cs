using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DynamicSceneSettingsPage : ContentPage
	{
		// PopUp dichiarazione
		private AlertChoosePopup AlertChoose;
		private AlertPopup Alert;
		//Attesa
		private LoadingPopupPage LoadingWaitIndicatorPage;

		//Il Viewmodel di Networks e la scena selezionata
		private DynamicSceneSettingsViewModel MyDynamicScenesItemsList;
		private DynamicScene SelectedDynamicScene;
		/// <summary>
		/// The step chosen for deletion, kept between the question and the Yes answer.
		/// </summary>
		private SampleDynamicScene SelectedStep;

		/// <summary>
		/// Tells the choose-popup handler whether the question came from the back button.
		/// </summary>
		private bool PreviousBtnPressed;

		public DynamicSceneSettingsPage(DynamicScene NewDynamicScene, bool IsNew = false)
		{
			InitializeComponent();
			try
			{
				//Copio la scena dalla pagina precedente, alla scena della pagina corrente
				SelectedDynamicScene = new DynamicScene(NewDynamicScene);

				lblPlay.Text = AppResources.txtPlayScene;
				lblLoop.Text = AppResources.txtLoopScene;
				lblTimer.Text = AppResources.txtTimerScene;
				lblAdd.Text = AppResources.txtAdd;
				lblOther.Text = AppResources.txtOther;

				NavigationPage.SetHasNavigationBar(this, false);

				// The extra footer row is 20 high only on iPhone X, and 0 everywhere else.
				if (Device.RuntimePlatform == "Android")
				{
					FooterGridRow.Height = 0;
				}
				else
				{
					if (App.IosModel == App.ModelsIos.Iphone_X)
					{
						FooterGridRow.Height = 20;
					}
					else
					{
						FooterGridRow.Height = 0;
					}
				}

				//Barra
				NavigationBar.Title = SelectedDynamicScene.BllNameScene;
				NavigationBar.IsTitleVisible = true;
				NavigationBar.IsSubtitleVisible = true;
				NavigationBar.IsLogoVisible = false;
				NavigationBar.IsHamburgerVisible = false;
				NavigationBar.IsCancelVisible = false;
				NavigationBar.IsPreviousVisible = true;
				NavigationBar.IsSaveVisible = true;

				// An existing scene opens with save disabled until something changes, while a new
				// scene can be saved straight away.
				if (!IsNew)
					NavigationBar.IsSaveEnabled = false;

				if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
				{
					NavigationBar.Subtitle = AppResources.txtDynamicSceneSettings;
				}
				else
				{
					NavigationBar.Subtitle = AppResources.txtError_006;
				}
			}
			catch (Exception e)
			{
				if (App.CurrentConfiguration == null)
					NavigationBar.Subtitle = AppResources.txtError_006;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			try
			{
				//Gestione fine operazioni
				App.EndOperation += App_EndOperationDraderex;

				//Associo i metodi alla barra di navigazione
				NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
				NavigationBar.btnSave_EventClick += NavigationBar_btnSave_EventClick;

				//Imposto il viewmodel
				MyDynamicScenesItemsList = new DynamicSceneSettingsViewModel(SelectedDynamicScene);
				// The list height is row height times step count, so three steps on a phone give
				// 300.
				listItemsScene.HeightRequest = ListViewRowHeight * MyDynamicScenesItemsList.DynamicScenesItemsList.Count();

				BindingContext = MyDynamicScenesItemsList;

				// Adding is turned off at ten steps, which keeps scene ids between 11 and 20; at five
				// when DALI lamps are present, whose bus stores scenes up to 15 only.
				if (MyDynamicScenesItemsList.DynamicScenesItemsList.Count >= (IsDriverDaliPresent() ? 5 : 10))
				{
					btnAdd.IsEnabled = false;
					btnAdd.Opacity = 0.1;
					lblAdd.IsEnabled = false;
					lblAdd.Opacity = 0.1;
				}
			}
			catch (Exception)
			{
			}
		}

		private async void App_EndOperationDraderex(object sender, App.EndOperationEventArgs e)
		{
			try
			{
				if (e.Type == App.EnumEventType.EventMenuPopup)
				{
					// Order matters here: the delete item is matched first, any text containing
					// the seconds word is the timer answer, and anything else is read as a loop
					// count.
					if ((string)e.Data == AppResources.txtMenuDelete)
					{
						if (AlertChoose == null)
						{
							AlertChoose = new AlertChoosePopup(AppResources.txtAttention, string.Format(AppResources.txtConfirmDelScene), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
							await Navigation.PushPopupAsync(AlertChoose, true);
						}
					}
					else if (((string)e.Data).Contains(AppResources.txtSeconds))
					{
						string[] s = ((string)e.Data).Split('#');

						// The timer answer holds two #-separated fields, step time then fade. Only
						// the first two characters of each are parsed, so "5 seconds" reads as 5
						// (a trailing space is accepted) and is stored as 50, that is seconds ×
						// 10.
						if (SelectedDynamicScene.BllSceneTime != Convert.ToInt16(s[0].Substring(0, 2)) * 10)
						{
							SelectedDynamicScene.BllSceneTime = Convert.ToInt16(s[0].Substring(0, 2)) * 10;
							NavigationBar.IsSaveEnabled = true;
						}

						if (SelectedDynamicScene.BllSceneFadeTime != Convert.ToInt16(s[1].Substring(0, 2)))
						{
							SelectedDynamicScene.BllSceneFadeTime = Convert.ToInt16(s[1].Substring(0, 2));

							// When a lamp counted as DALI is present, the fade is first rounded to
							// the listed steps. After it is sent, the user is shown the value
							// actually applied.
							if (IsDriverDaliPresent())
							{
								ValidateSceneFadeTime();

								if (await SetFadeValueToStaticScene())
								{
									if (Alert == null)
									{
										Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtSceneFadeTimeValidate + SelectedDynamicScene.BllSceneFadeTime.ToString() + "s.");
										await Navigation.PushPopupAsync(Alert, true);
										Alert = null;
									}
								}
							}
							else
							{
								await SetFadeValueToStaticScene();
							}

							NavigationBar.IsSaveEnabled = true;
						}
					}
					else
					{
						if ((string)e.Data == AppResources.txtInfinite)
						{
							// Loop 0 means infinite repetition, matching the first entry of the
							// loop menu.
							SelectedDynamicScene.BllSceneLoop = 0;
							NavigationBar.IsSaveEnabled = true;
						}
						else
						{
							SelectedDynamicScene.BllSceneLoop = Convert.ToInt16((string)e.Data);
							NavigationBar.IsSaveEnabled = true;
						}
					}
				}

				else if (e.Type == App.EnumEventType.EventChoosePopup)
				{
					// Any answer closes the choose popup, so the guard is cleared to allow the
					// next one.
					AlertChoose = null;

					if ((string)e.Data != null)
					{
						if ((string)e.Data == AppResources.txtConfirm)
						{
							// The same Confirm text answers two popups: after the back button it
							// means save, otherwise it confirms deleting the scene.
							if (PreviousBtnPressed == true)
							{
								SaveDynamicScene();
							}
							else
							{
								DeleteDynamicScene();
							}
						}
						else if ((string)e.Data == AppResources.txtCancel.ToUpper())
						{
							// Cancelling the unsaved-changes question leaves the page without
							// writing anything.
							if (PreviousBtnPressed == true)
							{
								PreviousBtnPressed = false;

								//Torno alla pagina precedente
								Closethis();
							}
						}
						else if ((string)e.Data == AppResources.txtOK)
						{
							//Torno alla pagina precedente
							Closethis();
						}
						else if ((string)e.Data == AppResources.txtYes)
						{
							// The step held in SelectedStep since the question was asked is
							// removed now.
							DeleteStep(SelectedStep);
							SelectedStep = null;
						}
					}
				}
				else if (e.Type == App.EnumEventType.EventTouchItem)
				{
					// Tapping a step opens the step page for that step's id.
					if ((SampleDynamicScene)e.Data != null)
					{
						await Navigation.PushAsync(new DynamicSceneDashboardPage(SelectedDynamicScene, Convert.ToUInt16(((SampleDynamicScene)e.Data).Id)));
					}
				}
				else if (e.Type == App.EnumEventType.EventSelectedItem)
				{
					if ((SampleDynamicScene)e.Data != null)
					{
						SelectedStep = (SampleDynamicScene)e.Data;

						if (AlertChoose == null)
						{
							AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtDeleteStep, AppResources.txtYes, AppResources.txtNo);
							await Navigation.PushPopupAsync(AlertChoose, true);
							Alert = null;
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
		{
			try
			{
				// Set before asking, so that a Confirm answer is read as save. It is cleared on
				// cancel or at the end of SaveDynamicScene.
				PreviousBtnPressed = true;

				// Save being enabled means there are unsaved changes, so the user is asked before
				// leaving.
				if (NavigationBar.IsSaveEnabled)
				{
					if (AlertChoose == null)
					{
						AlertChoose = new AlertChoosePopup(AppResources.txtAttention, string.Format(AppResources.txtSceneNotAlreadySaved + " '" + SelectedDynamicScene.BllNameScene + "'?"), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
						await Navigation.PushPopupAsync(AlertChoose, true);
					}
				}
				else
				{
					//Torno indietro alla pagina precedente
					Closethis();
				}
			}
			catch (System.Exception)
			{
			}
		}

		private void NavigationBar_btnSave_EventClick(object sender, EventArgs e)
		{
			try
			{
				if (NavigationBar.IsSaveEnabled)
				{
					SaveDynamicScene();
				}
			}
			catch (System.Exception)
			{
			}
		}

		//Funzione test play scena
		private async void PlayDemoDynamicScene()
		{
			try
			{
				if (App.Bluetooth.ConnectedDevice != null)
				{
					LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtSceneInProgress, "");

					await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);

					foreach (var SampleScene in MyDynamicScenesItemsList.DynamicScenesItemsList)
					{	//Store the Id selected by the user, forcing it to be at least 10
						// Step ids start at 1, so scene ids start at 11: step 1 plays scene 11 and
						// step 10 plays scene 20. D3 pads the id, so 11 becomes 011.
						int IdScene = (Convert.ToInt16(SampleScene.Id) + 10);

						switch (SelectedDynamicScene.BllSceneDestionation)
						{
							case (int)DynamicScene.EnumSceneDestionation.Lamp:
								{
									LampDetails LmpTemp = null;
									if (LmpTemp == null)
									{
										foreach (var Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
										{
											if (Lamp.LampName == SelectedDynamicScene.BllMasterName)
											{
												LmpTemp = Lamp;
												break;
											}
										}
									}

									if (LmpTemp != null)
									{   //WARNING !!! in some situation we could have failure in Dynamic
										//Scene start and end when Lamp is present
										if (LmpTemp.ListLampDrivers.Count > 1)
										{
											// With more than one driver, the lamp is addressed by
											// its first driver's unit id (LU). With exactly one,
											// it is addressed by that driver's address (LN). A
											// lamp with no drivers sends nothing.
											await App.Bluetooth.SendCommand("SMS LU" + LmpTemp.ListLampDrivers[0].BllUnitId + "GS" + IdScene.ToString("D3"), true);
											// Each step is held for 5 s before the next one
											// starts, so a ten-step preview takes about 50 s.
											await Task.Delay(5000);
										}
										else if (LmpTemp.ListLampDrivers.Count == 1)
										{
											await App.Bluetooth.SendCommand("SMS LN" + LmpTemp.ListLampDrivers[0].BllAddress + "GS" + IdScene.ToString("D3"), true);
											await Task.Delay(5000);
										}

									}
									else
									{
										if (Alert == null)
										{
											Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError);
											await Navigation.PushPopupAsync(Alert, true);
											Alert = null;
										}
									}
								}
								break;

							case (int)DynamicScene.EnumSceneDestionation.Group:
								{	//Reading the target Group from the Master Name
									char GroupBtnIdSelected = App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName);

									// A space from GetGroupId is treated as no matching group, and
									// only an alert is shown.
									if (GroupBtnIdSelected != ' ')
									{
										// The group id character is repeated four times to form
										// the group address, so id g gives LGgggg.
										await App.Bluetooth.SendCommand("SMS LG" + GroupBtnIdSelected + GroupBtnIdSelected + GroupBtnIdSelected + GroupBtnIdSelected + "GS" + IdScene.ToString("D3"), true);
										await Task.Delay(5000);
									}
									else
									{
										if (Alert == null)
										{
											Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError);
											await Navigation.PushPopupAsync(Alert, true);
											Alert = null;
										}
									}
								}
								break;

							case (int)DynamicScene.EnumSceneDestionation.Network:
								{
									// FFFF addresses every lamp in the network at once.
									await App.Bluetooth.SendCommand("SMS LNFFFFGS" + IdScene.ToString("D3"), true);
									await Task.Delay(5000);
								}
								break;
							case (int)DynamicScene.EnumSceneDestionation.None:
								break;
						}
					}

					// PopAllPopupAsync removes every open popup, not only the loading one.
					await Navigation.PopAllPopupAsync(true);
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound);
						await Navigation.PushPopupAsync(Alert, true);
						Alert = null;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		//Funzione test caricamento scene statiche su destinatario
		private async void LoadDemoStaticScenesToDestination()
		{
			try
			{
				if (App.Bluetooth.ConnectedDevice != null)
				{
					LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtLoadingScene, "");

					await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);

					foreach (var Scene in MyDynamicScenesItemsList.DynamicScenesItemsList)
					{
						//Store the Id selected by the user, forcing it to be at least 10
						int IdScene = (Convert.ToInt16(Scene.Id) + 10);

						//go to Destination
						switch (SelectedDynamicScene.BllSceneDestionation)
						{
							case (int)DynamicScene.EnumSceneDestionation.Lamp:
								{
									// Only the first lamp whose name equals the master name is
									// used, and every one of its drivers is written.
									for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
									{
										if (SelectedDynamicScene.BllMasterName ==
										App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName)
										{
											for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
											{
												bool sceneAlreadyStored = false;

												for (int k = 0; k < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Count; k++)
												{   //If the scene is already stored just update the name and the levels then load (with next command strings)
													if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllIdScene == IdScene)
													{   //Store new scene name on local configuration
														App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllNameScene = Scene.Name;

														// Step n (scene 10 + n) takes default static scene
														// n: scene 11 reads entry 0.
														App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllWhiteSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue;
														// The register is 2 followed by IdScene - 1 plus a
														// channel offset: white +0, red +20, green +40, blue
														// +60. For scene 11 that gives WI210, WI230, WI250
														// and WI270, each followed by the level padded to
														// five digits.
														await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllWhiteSceneValue.ToString("D5"), true);
														// Every write is followed by 600 ms, so one driver
														// with ten steps takes about 10 × 4 × 0.6 = 24 s.
														await Task.Delay(600);

														App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllRedSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue;
														await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 20) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllRedSceneValue.ToString("D5"), true);
														await Task.Delay(600);

														App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllGreenSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue;
														await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 40) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllGreenSceneValue.ToString("D5"), true);
														await Task.Delay(600);

														App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllBlueSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue;
														await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 60) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllBlueSceneValue.ToString("D5"), true);
														await Task.Delay(600);

														sceneAlreadyStored = true;
														break;
													}
												}

												if (!sceneAlreadyStored)
												{	//Because this is a custom scene, we need to store the White,Red,Green,Blue values
													// The StaticScene text is
													// name#white#red#green#blue#, built from the same
													// default entry whose levels are written to the
													// driver.
													App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].
													ListDriverScenes.Add(new StaticScene(IdScene, Scene.Name + "#" + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue + "#"
													+ App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue + "#"));

													await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
														 ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1) +
														 (App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue).ToString("D5"), true);
													await Task.Delay(600);

													await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
														ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 20) +
														 (App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue).ToString("D5"), true);
													await Task.Delay(600);

													await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
														ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 40) +
														 (App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue).ToString("D5"), true);
													await Task.Delay(600);

													await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
														ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 60) +
														 (App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue).ToString("D5"), true);
													await Task.Delay(600);
												}
											}
											break;
										}
									}
								}

								break;

							case (int)DynamicScene.EnumSceneDestionation.Group:
								{
									for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
									{
										//Compare the target Group from the Master Name to the current group only for the
										//drivers 110 or higher (with white(0),red(20),green(40),blue(60) levels management)
										if ((App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFirstGroupId[0])
											|| (App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllSecondGroupId[0])
											|| (App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllThirdGroupId[0])
											|| (App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFourthGroupId[0]))
										{   //Just update (local) all light driver white,red,green,blue for all lighting drivers 110 or higher under the same group
											for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
											{
												bool sceneAlreadyStored = false;

												for (int k = 0; k < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Count; k++)
												{   //Just update the levels
													if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllIdScene == IdScene)
													{   //Store new scene name on local configuration
														App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllNameScene = Scene.Name;

														App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllWhiteSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue;
														App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllRedSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue;
														App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllGreenSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue;
														App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllBlueSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue;
														sceneAlreadyStored = true;
														break;
													}
												}

												if (!sceneAlreadyStored)
												{   //Because this is a custom scene, we need to store the White,Red,Green,Blue values
													App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(IdScene, Scene.Name + "#" + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue + "#"
														+ App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue + "#"));
												}
											}
										}
									}

									//Send a command to Local Configuration of the Destination to Store scene basic configuration strings
									await App.Bluetooth.SendCommand("SMS LG" + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + "WI2" + (IdScene - 1) + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue.ToString("D5"), true);
									await Task.Delay(600);

									await App.Bluetooth.SendCommand("SMS LG" + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + "WI2" + (IdScene - 1 + 20) + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue.ToString("D5"), true);
									await Task.Delay(600);

									await App.Bluetooth.SendCommand("SMS LG" + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + "WI2" + (IdScene - 1 + 40) + App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue.ToString("D5"), true);
									await Task.Delay(600);

									await App.Bluetooth.SendCommand("SMS LG" + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + "WI2" + (IdScene - 1 + 60) + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue.ToString("D5"), true);
									await Task.Delay(600);
								}
								break;

							case (int)DynamicScene.EnumSceneDestionation.Network:
								{
									//Loop in all Drivers in all network lamps
									for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
									{
										// Every driver of every lamp is updated locally; the
										// levels then go out once as a broadcast.
										for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
										{
											bool sceneAlreadyStored = false;

											for (int k = 0; k < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Count; k++)
											{   //If the scene is already stored just update the name and the levels
												if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllIdScene == IdScene)
												{   //Store new scene name on local configuration
													App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllNameScene = Scene.Name;

													App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllWhiteSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue;
													App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllRedSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue;
													App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllGreenSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue;
													App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllBlueSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue;

													sceneAlreadyStored = true;
													break;
												}
											}

											if (!sceneAlreadyStored)
											{   //Because this is a custom scene, we need to store the White,Red,Green,Blue values
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].
												ListDriverScenes.Add(new StaticScene(IdScene, Scene.Name + "#" + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue + "#"
												+ App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue + "#"));
											}
										}
									}

									//Send the scene levels to the whole network
									await App.Bluetooth.SendCommand("SMS LNFFFFWI2" + (IdScene - 1) + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue.ToString("D5"), true);
									await Task.Delay(600);

									await App.Bluetooth.SendCommand("SMS LNFFFFWI2" + (IdScene - 1 + 20) + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue.ToString("D5"), true);
									await Task.Delay(600);

									await App.Bluetooth.SendCommand("SMS LNFFFFWI2" + (IdScene - 1 + 40) + App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue.ToString("D5"), true);
									await Task.Delay(600);

									await App.Bluetooth.SendCommand("SMS LNFFFFWI2" + (IdScene - 1 + 60) + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue.ToString("D5"), true);
									await Task.Delay(600);
								}
								break;
							case (int)DynamicScene.EnumSceneDestionation.None:
								break;
						}
					}

					//Update json configuration strings, save config file for this network, and update Cloud if requested
					App.CurrentConfiguration.UpdateConfigurationString();
					await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

					//Eseguo la sincronizzazione con il cloud in caso di utente cloud abilitato
					if(App.CurrentUser.CloudEnabled)
						App.CurrentConfiguration.CheckForCloudRefresh();
					
					//Salvo le informazioni sullo stato dell'applicazione
					App.Settings.SaveListNetworks();
					
					//Set the Cloud flag to know if the Cloud must be updated (just when back to dual page for all enviroment that aren't cloud)
					App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

					await Navigation.PopAllPopupAsync(true);
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound);
						await Navigation.PushPopupAsync(Alert, true);
						Alert = null;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		//Funzione per il salvataggio dello scenario attuale
		private async void SaveDynamicScene()
		{
			try
			{
				//indici solo per gestione cicli
				int IndexTemp = 0;
				int i = 0;

				// Without a connected device nothing is written or saved; only an alert is shown.
				if (App.Bluetooth.ConnectedDevice != null)
				{
					LoadingWaitIndicatorPage = new LoadingPopupPage(false, "", "");
					await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);

					bool sceneAlreadyStored = false;

					//CERCO LA NOTIFICA DA MODIFICARE, E APPLICO
					for (i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count && sceneAlreadyStored == false; i++)
					{	//Repair possible Json lamps configuration error now, not when we send data to lamp
						IndexTemp = 0;
						while (IndexTemp < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count && sceneAlreadyStored == false)
						{
							for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].
								ListDriverDynamicScenes.Count; j++)
							{
								if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes[j].BllIdScene == SelectedDynamicScene.BllIdScene)
								{
									App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes[j].BllNameScene = SelectedDynamicScene.BllNameScene;
									App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes[j].BllIdSceneStart = SelectedDynamicScene.BllIdSceneStart;
									App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes[j].BllIdSceneEnd = SelectedDynamicScene.BllIdSceneEnd;
									App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes[j].BllSceneLoop = SelectedDynamicScene.BllSceneLoop;
									App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes[j].BllSceneTime = SelectedDynamicScene.BllSceneTime;
									// The fade is stored in the record but not sent here. It
									// reaches the drivers through register 37 when it is changed
									// in the timer popup.
									App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes[j].BllSceneFadeTime = SelectedDynamicScene.BllSceneFadeTime;
									App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes[j].BllSceneDestionation = SelectedDynamicScene.BllSceneDestionation;

									// Register 130 takes the first scene id, 140 the last, 150 the
									// loop count (0 is infinite), 160 the step time as seconds ×
									// 10, and 170 the destination. Each is padded to five digits,
									// so start 11 is sent as 00011.
									await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
										ListLampDrivers[IndexTemp].BllAddress + "WI130" + SelectedDynamicScene.BllIdSceneStart.ToString("D5"), true);
									await Task.Delay(500);

									await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
										ListLampDrivers[IndexTemp].BllAddress + "WI140" + SelectedDynamicScene.BllIdSceneEnd.ToString("D5"), true);
									await Task.Delay(500);

									await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
										ListLampDrivers[IndexTemp].BllAddress + "WI150" + SelectedDynamicScene.BllSceneLoop.ToString("D5"), true);
									await Task.Delay(500);

									await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
										ListLampDrivers[IndexTemp].BllAddress + "WI160" + SelectedDynamicScene.BllSceneTime.ToString("D5"), true);
									await Task.Delay(500);

									await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
										ListLampDrivers[IndexTemp].BllAddress + "WI170" + SelectedDynamicScene.BllSceneDestionation.ToString("D5"), true);

									sceneAlreadyStored = true;
									break;
								}
							}
							IndexTemp++;
						}
					}

					//SCRITTURA DELLA NOTIFICA
					if (sceneAlreadyStored == false)
					{
						switch (SelectedDynamicScene.BllSceneDestionation)
						{
							//LAMPADA SINGOLA
							case (int)DynamicScene.EnumSceneDestionation.Lamp:
								{
									bool memoryWriteSuccesfull = false;

									for (i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
									{
										IndexTemp = 0;

										while (IndexTemp < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count)
										{	//Control If the lamp are using the 1.10 (React) or higher firmware and the LAMP NAME is
											//present in the Lamp Array to Know what the programmable drivers for saving the scene
											if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllFwVersion != "") && (SelectedDynamicScene.BllMasterName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName))
											{
												if (int.Parse(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllFwVersion) >= 110)
												{
													// The record string is
													// name#start#end#loop#time#fade#destination#masterAddress#masterName.
													// For example, three steps looping twice at 5 s give
													// ...#11#13#2#50#... in the middle.
													App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes
													.Add(new DynamicScene(SelectedDynamicScene.BllIdScene, SelectedDynamicScene.BllNameScene + "#" + SelectedDynamicScene.BllIdSceneStart + "#" + SelectedDynamicScene.BllIdSceneEnd + "#" +
													SelectedDynamicScene.BllSceneLoop + "#" + SelectedDynamicScene.BllSceneTime + "#" + SelectedDynamicScene.BllSceneFadeTime + "#" + SelectedDynamicScene.BllSceneDestionation + "#" +
													SelectedDynamicScene.BllMasterAddress + "#" + SelectedDynamicScene.BllMasterName));

													// The flag also ends the lamp loop, so the record
													// goes to one driver only.
													memoryWriteSuccesfull = true;

													break;
												}
											}
											IndexTemp++;
										}

										//If correctly stored in memory of a valid driver the scene is configured and writed both start 
										//end and start scene identifier
										if (memoryWriteSuccesfull == true)
											break;
									}
								}
								break;

							//GRUPPO DI LAMPADE
							case (int)DynamicScene.EnumSceneDestionation.Group:
								{   //Make a master check to find a 1.10 (React) or upper driver with the same selected group
									//in the Lamp Array to Know what the programmable driver for saving the scene is
									bool memoryWriteSuccesfull = false;

									for (i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
									{
										IndexTemp = 0;

										while (IndexTemp < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count)
										{
											//Compare the target Group from the Master Name to the current group of the driver
											if ((App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllFirstGroupId[0])
												|| (App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllSecondGroupId[0])
												|| (App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllThirdGroupId[0])
												|| (App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllFourthGroupId[0]))
											{
												// Unlike the preview loader, any driver of the lamp
												// whose group fields match is checked, not only the
												// first.
												if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllFwVersion != "") && (int.Parse(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllFwVersion) >= 110))
												{	//Write the new scene for the programmable driver under the selected Group
													App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes
													.Add(new DynamicScene(SelectedDynamicScene.BllIdScene, SelectedDynamicScene.BllNameScene + "#" + SelectedDynamicScene.BllIdSceneStart + "#" + SelectedDynamicScene.BllIdSceneEnd + "#" +
													SelectedDynamicScene.BllSceneLoop + "#" + SelectedDynamicScene.BllSceneTime + "#" + SelectedDynamicScene.BllSceneFadeTime + "#" + SelectedDynamicScene.BllSceneDestionation + "#" +
													SelectedDynamicScene.BllMasterAddress + "#" + SelectedDynamicScene.BllMasterName));

													memoryWriteSuccesfull = true;

													break;
												}
											}
											IndexTemp++;
										}

										if (memoryWriteSuccesfull == true)
											break;
									}
								}
								break;

							//TUTTA LA RETE
							case (int)DynamicScene.EnumSceneDestionation.Network:
								{  //Make a master check to find a 1.10 (React) or upper driver
									//in the Lamp Array to Know what the programmable driver for saving the scene is
									bool memoryWriteSuccesfull = false;

									for (i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
									{
										IndexTemp = 0;

										while (IndexTemp < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count)
										{	//Control If the lamp are using the 1.10 (React) or higher firmware
											// The first driver in the configuration with firmware
											// 110 or higher takes the record, whatever lamp it
											// belongs to.
											if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllFwVersion != "") && (int.Parse(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllFwVersion) >= 110))
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes
												.Add(new DynamicScene(SelectedDynamicScene.BllIdScene, SelectedDynamicScene.BllNameScene + "#" + SelectedDynamicScene.BllIdSceneStart + "#" + SelectedDynamicScene.BllIdSceneEnd + "#" +
												SelectedDynamicScene.BllSceneLoop + "#" + SelectedDynamicScene.BllSceneTime + "#" + SelectedDynamicScene.BllSceneFadeTime + "#" + SelectedDynamicScene.BllSceneDestionation + "#" +
												SelectedDynamicScene.BllMasterAddress + "#" + SelectedDynamicScene.BllMasterName));

												memoryWriteSuccesfull = true;

												break;
											}
											IndexTemp++;
										}

										if (memoryWriteSuccesfull == true)
											break;
									}
								}
								break;
							case (int)DynamicScene.EnumSceneDestionation.None:
								break;
						}

						//Write the scene parameters on the driver that stored the scene
						if (i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count)
						{
						await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
							ListLampDrivers[IndexTemp].BllAddress + "WI130" + SelectedDynamicScene.BllIdSceneStart.ToString("D5"), true);
						await Task.Delay(500);

						await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
							ListLampDrivers[IndexTemp].BllAddress + "WI140" + SelectedDynamicScene.BllIdSceneEnd.ToString("D5"), true);
						await Task.Delay(500);

						await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
							ListLampDrivers[IndexTemp].BllAddress + "WI150" + SelectedDynamicScene.BllSceneLoop.ToString("D5"), true);
						await Task.Delay(500);

						await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
							ListLampDrivers[IndexTemp].BllAddress + "WI160" + SelectedDynamicScene.BllSceneTime.ToString("D5"), true);
						await Task.Delay(500);

						await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].
							ListLampDrivers[IndexTemp].BllAddress + "WI170" + SelectedDynamicScene.BllSceneDestionation.ToString("D5"), true);
						}
					}

					//Update json configuration strings, save config file for this network, and update Cloud if requested
					App.CurrentConfiguration.UpdateConfigurationString();
					await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
					
					//Eseguo la sincronizzazione con il cloud in caso di utente cloud abilitato
					if(App.CurrentUser.CloudEnabled)
						App.CurrentConfiguration.CheckForCloudRefresh();
					
					//Salvo le informazioni sullo stato dell'applicazione
					App.Settings.SaveListNetworks();
					
					//Set the Cloud flag to know if the Cloud must be updated (just when back to dual page for all enviroment that aren't cloud)
					App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

					await Navigation.PopAllPopupAsync(true);
					// Save is disabled again, so leaving without further edits asks nothing.
					NavigationBar.IsSaveEnabled = false;

					//Open the popup to confirm that all commands were been sucessfully sent to all destionation/lamps/drivers.
					if (Alert == null)
					{
						if (PreviousBtnPressed)
							Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtSceneUpdated, false, true);
						else
							Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtSceneUpdated);

						await Navigation.PushPopupAsync(Alert, true);
						Alert = null;
					}
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound);
						await Navigation.PushPopupAsync(Alert, true);
						Alert = null;
					}
				}
			}
			catch (Exception)
			{
			}

			//Completes the Previous button tapped event
			PreviousBtnPressed = false;
		}

		//Funzione per impostare il tempo di fade sulle scene statiche. 
		private async System.Threading.Tasks.Task<bool> SetFadeValueToStaticScene()
		{
			try
			{
				int IndexTemp = 0;

				if (App.Bluetooth.ConnectedDevice != null)
				{
					LoadingWaitIndicatorPage = new LoadingPopupPage(false, "", "");
					await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);

					switch (SelectedDynamicScene.BllSceneDestionation)
					{
						case (int)DynamicScene.EnumSceneDestionation.Lamp:
							{   //Scene correctly updated, or removed, now updating in all lamps selected dynamic scene
								//focus on selected scene becouse WI37 open new fade for all scenes
								bool sceneUpdated = false;

								// Only the first matching driver with firmware 110 or higher is
								// written; sceneUpdated stops both loops.
								for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count && sceneUpdated == false; i++)
								{
									IndexTemp = 0;

									while (IndexTemp < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count && sceneUpdated == false)
									{
										// An empty firmware string is skipped; int.Parse throws on a
										// non-numeric one, and the catch then returns false.
										if (SelectedDynamicScene.BllMasterName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName && App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllFwVersion != "" && int.Parse(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllFwVersion) >= 110) //Is enought to check the element 0
										{
											// j runs through the scene ids from start to end while
											// A counts from 0, so start 11 and end 13 give A = 0,
											// 1, 2. A start of 0 sends nothing.
											for (int j = Convert.ToInt16(SelectedDynamicScene.BllIdSceneStart), A = 0; j <= Convert.ToInt16(SelectedDynamicScene.BllIdSceneEnd) && j != 0; j++, A++)
											{
												// The fade is sent doubled and padded to five
												// digits: fade 4 with A = 0 gives WI37000008. A
												// stays a single digit only while there are at most
												// ten steps.
												await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].BllAddress + "WI37" + A + (SelectedDynamicScene.BllSceneFadeTime * 2).ToString("D5"), true);
												await Task.Delay(500);
											}

											sceneUpdated = true;
										}

										IndexTemp++;
									}
								}
							}
							break;

						case (int)DynamicScene.EnumSceneDestionation.Group:
							{	//Scene correctly updated, or removed, now updating in all grouped lamps selected dynamic scene
								//focus on selected scene becouse WI37 open new fade for all scenes
								for (int j = Convert.ToInt16(SelectedDynamicScene.BllIdSceneStart), A = 0; j <= Convert.ToInt16(SelectedDynamicScene.BllIdSceneEnd) && j != 0; j++, A++)
								{
									await App.Bluetooth.SendCommand("SMS LG" + 
									App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) + App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) +
									"WI37" + A + (SelectedDynamicScene.BllSceneFadeTime * 2).ToString("D5"), true);
									
									await Task.Delay(500);
								}
							}
							break;

						case (int)DynamicScene.EnumSceneDestionation.Network:
							{   //Scene correctly updated, or removed, now updating in network selected dynamic scene
								//focus on selected scene becouse WI37 open new fade for all scenes
								for (int j = Convert.ToInt16(SelectedDynamicScene.BllIdSceneStart), A = 0; j <= Convert.ToInt16(SelectedDynamicScene.BllIdSceneEnd) && j != 0; j++, A++)
								{
									await App.Bluetooth.SendCommand("SMS LNFFFFWI37" + A + (SelectedDynamicScene.BllSceneFadeTime * 2).ToString("D5"), true);
									await Task.Delay(500);
								}
							}
							break;
						case (int)DynamicScene.EnumSceneDestionation.None:
							break;
					}

					await Navigation.PopAllPopupAsync(true);
					// True means the commands were sent while a device was connected. What
					// SendCommand returns is not inspected.
					return true;
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound);
						await Navigation.PushPopupAsync(Alert, true);
						Alert = null;
					}
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		//Funzione per capire se gli apparecchi riconosciuti sono Dali
		private bool IsDriverDaliPresent()
		{
			try
			{
				foreach (var item in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
				{
					// A lamp counts as DALI when its first driver reports firmware 101 to 104, and
					// one such lamp is enough. A non-numeric firmware string throws, and the
					// method then returns false.
					if ((Convert.ToInt16(item.ListLampDrivers[0].BllFwVersion) == 101) ||
						(Convert.ToInt16(item.ListLampDrivers[0].BllFwVersion) == 102) ||
						(Convert.ToInt16(item.ListLampDrivers[0].BllFwVersion) == 103) ||
						(Convert.ToInt16(item.ListLampDrivers[0].BllFwVersion) == 104))
						return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		//Funzione per la validazione dei valori di Fade Time
		private void ValidateSceneFadeTime()
		{
			try
			{
				// Values round up to the next listed step, except that 0.5, 1.5, 5.5 and 11.5
				// round down. For example, 6 becomes 8 and 12 becomes 17. Values above 90 are left
				// unchanged.
				if (SelectedDynamicScene.BllSceneFadeTime == 0)//0s
					SelectedDynamicScene.BllSceneFadeTime = 0;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 0.5)//0.5s
					SelectedDynamicScene.BllSceneFadeTime = 0;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 1)//1s
					SelectedDynamicScene.BllSceneFadeTime = 1;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 1.5)//1.5s
					SelectedDynamicScene.BllSceneFadeTime = 1;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 2)//2s
					SelectedDynamicScene.BllSceneFadeTime = 2;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 3)//3s
					SelectedDynamicScene.BllSceneFadeTime = 3;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 4)//4s
					SelectedDynamicScene.BllSceneFadeTime = 4;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 5.5)//5s
					SelectedDynamicScene.BllSceneFadeTime = 5;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 8)//8s
					SelectedDynamicScene.BllSceneFadeTime = 8;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 11.5)//11s
					SelectedDynamicScene.BllSceneFadeTime = 11;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 17)//17s
					SelectedDynamicScene.BllSceneFadeTime = 17;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 23)//23s
					SelectedDynamicScene.BllSceneFadeTime = 23;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 32)//32s
					SelectedDynamicScene.BllSceneFadeTime = 32;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 45)//45s
					SelectedDynamicScene.BllSceneFadeTime = 45;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 64)//64s
					SelectedDynamicScene.BllSceneFadeTime = 64;
				else if (SelectedDynamicScene.BllSceneFadeTime <= 90)//90s
					SelectedDynamicScene.BllSceneFadeTime = 90;
			}
			catch (Exception)
			{
			}
		}

		//Funzione per la cancellazione di una scena dinamica
		private async void DeleteDynamicScene()
		{
			try
			{
				//indice solo per gestione cicli
				int IndexTemp = 0;
				if (App.Bluetooth.ConnectedDevice != null)
				{
					LoadingWaitIndicatorPage = new LoadingPopupPage(false, "", "");
					await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
					bool sceneFound = false;

					//CERCO LA NOTIFICA DA CANCELLARE
					for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count && sceneFound == false; i++)
					{	//Remove this scene from memory, also correct possible errors in scene memory.
						IndexTemp = 0;
						while (IndexTemp < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count && sceneFound == false)
						{
							for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].
								ListDriverDynamicScenes.Count; j++)
							{
								if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes[j].BllIdScene == SelectedDynamicScene.BllIdScene)
								{
									// Only the first driver holding this id loses the record, and
									// its destination register 170 is then written as zero.
									App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].ListDriverDynamicScenes.RemoveAt(j);

									//Change this scene to a blank scene in the same lamp to avoid errors later transmitting this new json to the lamp
									await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[IndexTemp].
										BllAddress + "WI17000000", true);

									sceneFound = true;
									break;
								}
							}
							IndexTemp++;
						}
					}

					//Update json configuration strings, save config file for this network, and update Cloud if requested
					App.CurrentConfiguration.UpdateConfigurationString();
					await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
					
					//Eseguo la sincronizzazione con il cloud in caso di utente cloud abilitato
					if(App.CurrentUser.CloudEnabled)
						App.CurrentConfiguration.CheckForCloudRefresh();
					
					//Salvo le informazioni sullo stato dell'applicazione
					App.Settings.SaveListNetworks();
					
					//Set the Cloud flag to know if the Cloud must be updated (just when back to dual page for all enviroment that aren't cloud)
					App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

					await Navigation.PopAllPopupAsync(true);

					// The page closes after the delete pass, whether or not a record was found.
					Closethis();
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound);
						await Navigation.PushPopupAsync(Alert, true);
						Alert = null;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		//Funzione per la verifica che tutti gli apparecchi nel gruppo selezionato 
		//siano dello stesso tipo
		private bool IsGroupOmogeneus()
		{
			try
			{
				// Compares the device model of each lamp's first driver with that of the first
				// lamp found. An empty group also returns true, and any exception returns false.
				List<LampDetails> LmpTemp = new List<LampDetails>();

				//Trovo tutti gli apparecchi appartenenti al gruppo selezionato
				foreach (var item in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
				{
					if ((App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == item.ListLampDrivers[0].BllFirstGroupId[0])
						|| (App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == item.ListLampDrivers[0].BllSecondGroupId[0])
						|| (App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == item.ListLampDrivers[0].BllThirdGroupId[0])
						|| (App.CurrentConfiguration.GetGroupId(SelectedDynamicScene.BllMasterName) == item.ListLampDrivers[0].BllFourthGroupId[0]))
					{
						LmpTemp.Add(item);
					}
				}

				//Se appartiene solo un apparecchio al gruppo ritorno VERO in quanto omogeno
				if (LmpTemp.Count == 1)
					return true;

				//Controllo se tutti gli apparecchi nel gruppo sono "omogenei"
				for (int i = 1; i < LmpTemp.Count; i++)
				{
					if (LmpTemp[0].ListLampDrivers[0].BllDeviceModel != LmpTemp[i].ListLampDrivers[0].BllDeviceModel)
						return false;
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		
		//Funzione per la verifica che tutti gli apparecchi nella rete selezionata 
		//siano dello stesso tipo
		private bool IsNetworkOmogeneus()
		{
			try
			{
				//Se appartiene solo un apparecchio alla rete ritorno VERO in quanto omogeno
				if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count == 1)
					return true;

				//Controllo se tutti gli apparecchi nella rete sono "omogenei"
				for (int i = 1; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
				{
					if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].ListLampDrivers[0].BllDeviceModel != App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllDeviceModel)
						return false;
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		
		/// <summary>
		/// Detaches what OnAppearing attached before calling the base method.
		/// </summary>
		protected override void OnDisappearing()
		{
			try
			{
				//Rimozione evento
				App.EndOperation -= App_EndOperationDraderex;

				NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
				NavigationBar.btnSave_EventClick -= NavigationBar_btnSave_EventClick;
			}
			catch (Exception)
			{
			}
			base.OnDisappearing();
		}

		//Funzione torna indietro
		private async void Closethis()
		{
			try
			{
				await Navigation.PopAsync();
			}
			catch (System.Exception)
			{
			}
		}
			
		//Funzione al tocco nel menù PLAY
		private async void btnPlay_Tapped(object sender, EventArgs e)
		{
			// Tap animation: 50 ms up to 1.3, a 100 ms hold, then 50 ms back, so the action starts
			// about 200 ms after the tap.
			await btnPlay.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await btnPlay.ScaleTo(1, 50, Easing.Linear);

			PlayDemoDynamicScene();
		}

		//Funzione al tocco nel menù Loop
		private async void btnLoop_Tapped(object sender, EventArgs e)
		{
			await btnLoop.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await btnLoop.ScaleTo(1, 50, Easing.Linear);

			try
			{
				OptionsMenuPopup MyPopup;
				List<string> TextForPopUp = new List<string>();

				TextForPopUp.Add(AppResources.txtInfinite);
				TextForPopUp.Add("1");
				TextForPopUp.Add("2");
				TextForPopUp.Add("3");
				TextForPopUp.Add("4");
				TextForPopUp.Add("5");
				TextForPopUp.Add("6");
				TextForPopUp.Add("7");
				TextForPopUp.Add("8");
				TextForPopUp.Add("9");
				TextForPopUp.Add("10");

				for (int i = 0; i < TextForPopUp.Count; i++)
				{
					// Entry i is marked when the loop count equals i, so 0 marks Infinite and n
					// marks the entry n.
					if (SelectedDynamicScene.BllSceneLoop == i)
					{
						TextForPopUp[i] = TextForPopUp[i] + " ◄";
					}
				}

				MyPopup = new OptionsMenuPopup(TextForPopUp, AppResources.txtSceneLoopMenu.ToUpper(),AppResources.txtCancel);
				await Navigation.PushPopupAsync(MyPopup, true);
			}
			catch (Exception)
			{
			}
		}

		//Funzione al tocco nel menù TIMER
		private async void btnTimer_Tapped(object sender, EventArgs e)
		{
			await btnTimer.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await btnTimer.ScaleTo(1, 50, Easing.Linear);

			try
			{
				CustomOptionsMenuPopup MyPopup;
				List<string> TextForPopUp = new List<string>();

				TextForPopUp.Add("5");
				TextForPopUp.Add("10");
				TextForPopUp.Add("15");
				TextForPopUp.Add("20");
				TextForPopUp.Add("25");
				TextForPopUp.Add("30");
				TextForPopUp.Add("60");

				for (int i = 0; i < TextForPopUp.Count; i++)
				{
					// Step time is kept as seconds × 10, so the 5 s entry matches a stored value
					// of 50.
					if (SelectedDynamicScene.BllSceneTime == Convert.ToInt16(TextForPopUp[i]) * 10)
					{
						TextForPopUp[i] = TextForPopUp[i] + " " + AppResources.txtSeconds + " ◄";
					}
					else
					{
						TextForPopUp[i] = TextForPopUp[i] + " " + AppResources.txtSeconds;
					}
				}

				// The current fade goes to the popup together with the time list, and the answer
				// comes back through App_EndOperationDraderex.
				MyPopup = new CustomOptionsMenuPopup(TextForPopUp, SelectedDynamicScene.BllSceneFadeTime, AppResources.txtSceneTimerMenu.ToUpper(),AppResources.txtCancel);
				await Navigation.PushPopupAsync(MyPopup, true);
			}
			catch (Exception)
			{
			}
		}

		//Funzione al tocco nel menù AGGIUNTA SCENE
		private async void btnAdd_Tapped(object sender, EventArgs e)
		{
			try
			{
				// Taps arrive through BoxAdd, which lies over the image, so disabling btnAdd does
				// not block them; this check does.
				if (btnAdd.IsEnabled)
				{
					await btnAdd.ScaleTo(1.3, 50, Easing.Linear);
					await Task.Delay(100);
					await btnAdd.ScaleTo(1, 50, Easing.Linear);

					//Creo una nuova scena
					SampleDynamicScene StepTemp = new SampleDynamicScene();
					StepTemp.BackgroundColor = Color.FromHex("#2AB200");
					// The new step takes the next position as its id and name, so a fourth step
					// gets 4.
					StepTemp.Id = (MyDynamicScenesItemsList.DynamicScenesItemsList.Count + 1).ToString();
					StepTemp.Name = AppResources.txtPhase + " " + StepTemp.Id;

					MyDynamicScenesItemsList.DynamicScenesItemsList.Add(StepTemp);

					// Start is always 11 and end is 10 plus the step count, so four steps give 11
					// to 14.
					SelectedDynamicScene.BllIdSceneStart = 11;
					SelectedDynamicScene.BllIdSceneEnd = MyDynamicScenesItemsList.DynamicScenesItemsList.Count + 10;

					// The step page opens at the new step, whose position equals the new count.
					await Navigation.PushAsync(new DynamicSceneDashboardPage(SelectedDynamicScene, MyDynamicScenesItemsList.DynamicScenesItemsList.Count));

					NavigationBar.IsSaveEnabled = true;
				}
			}
			catch (Exception)
			{
			}
		}

		//Funzione al tocco nel menù ALTRO
		private async void btnOther_Tapped(object sender, EventArgs e)
		{
			await btnOther.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await btnOther.ScaleTo(1, 50, Easing.Linear);
			try
			{
				OptionsMenuPopup MyPopup;
				// Delete is the only option here; its text is matched in App_EndOperationDraderex,
				// which then asks for confirmation.
				MyPopup = new OptionsMenuPopup(new List<string>() { AppResources.txtMenuDelete }, AppResources.txtOptions.ToUpper(), AppResources.txtCancel);
				await Navigation.PushPopupAsync(MyPopup, true);
			}
			catch (Exception)
			{
			}
		}

		//Funzione per la cancellazione di uno step
		private void DeleteStep(SampleDynamicScene step)
		{
			try
			{
				MyDynamicScenesItemsList.DynamicScenesItemsList.Remove(step);

				// Start and end are recomputed from the new count before the list is rebuilt from
				// the scene, so removing one of three steps gives 11 to 12.
				SelectedDynamicScene.BllIdSceneStart = 11;
				SelectedDynamicScene.BllIdSceneEnd = MyDynamicScenesItemsList.DynamicScenesItemsList.Count + 10;

				//Abilito il pulsante di salvataggio
				NavigationBar.IsSaveEnabled = true;

				//Riassegno la lista
				MyDynamicScenesItemsList = new DynamicSceneSettingsViewModel(SelectedDynamicScene);
				listItemsScene.HeightRequest = ListViewRowHeight * MyDynamicScenesItemsList.DynamicScenesItemsList.Count();
				BindingContext = MyDynamicScenesItemsList;
			}
			catch (Exception)
			{
			}
		}
	}
}
