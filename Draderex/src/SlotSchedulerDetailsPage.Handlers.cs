using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	public partial class SlotSchedulerDetailsPage : ContentPage
	{
		//Events
		//**********************************************************************
		async void TimeStart_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				// The handler runs for every property change on the picker. This guard ignores
				// changes that are not the time, and it ignores the re-entry caused by the revert
				// below, because that restores TimeSpanStart exactly.
				if (TimeSpanStart != TimeStart.Time)
				{
					// An equal start and end is rejected as well, so only start < end is accepted.
					// TimeSpanStart holds the last accepted value.
					if (TimeStart.Time >= TimeEnd.Time)
					{
						// A warning is pushed only while Alert is null, so repeated invalid picks
						// do not stack popups. The revert still happens either way.
						if (Alert == null)
						{
							Alert = new AlertPopup(AppResources.txtAttention,AppResources.txtIntervalTimeError,false,true,false);
							await Navigation.PushPopupAsync(Alert, true);
						}

						TimeStart.Time = TimeSpanStart;
					}
					else
					{
						TimeSpanStart = TimeStart.Time;

						NavigationBar.IsSaveEnabled = true;
					}
				}
			}
			catch (Exception) { }
		}
		async void TimeEnd_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				if (TimeSpanEnd != TimeEnd.Time)
				{
					// This mirrors the start check: an end equal to the start is rejected, and
					// TimeSpanEnd holds the last accepted end.
					if (TimeEnd.Time <= TimeStart.Time)
					{
						if (Alert == null)
						{
							Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtIntervalTimeError, false, true, false);
							await Navigation.PushPopupAsync(Alert, true);
						}

						TimeEnd.Time = TimeSpanEnd;
					}
					else
					{
						TimeSpanEnd = TimeEnd.Time;

						NavigationBar.IsSaveEnabled = true;
					}
				}
			}
			catch (Exception) { }
		}

		async void btnRetry_Clicked(object sender, EventArgs e)
		{
			try
			{
				//Efetua o efeito de clique no botão
				await btnRetry.ScaleTo(1.1, 50, Easing.Linear);
				await Task.Delay(100);
				await btnRetry.ScaleTo(1, 50, Easing.Linear);

				//Restarts the connection process
				InitDraderex();
			}
			catch (Exception) { }
		}

		async void GridMon_Tapped(object sender, EventArgs e)
		{
			try
			{
				// Weekdays can only be toggled while creating a new rule. On an existing rule the
				// tap only shows a warning.
				if (NavigationBar.Title == AppResources.txtNewSchedulerRule)
				{
					//Efetua o efeito de clique no botão
					await GridMon.FadeTo(0.25, 125, Easing.CubicIn);

					// The background colour is the selection state. A day is added only when it is
					// not already shown as selected, so ListDaysWeek stays free of duplicates as
					// long as colour and list change together.
					if (GridMon.BackgroundColor != Color.FromHex("#AAFFFFFF"))
					{
						GridMon.BackgroundColor = Color.FromHex("#AAFFFFFF");
						ListDaysWeek.Add(AppResources.txtMonday);
					}
					else
					{
						GridMon.BackgroundColor = Color.FromHex("#33FFFFFF");
						ListDaysWeek.Remove(AppResources.txtMonday);
					}

					//Efetua o efeito de clique no botão
					await GridMon.FadeTo(1, 125, Easing.CubicIn);

					NavigationBar.IsSaveEnabled = true;
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotPossibleChangeDay, false, true, false);
						await Navigation.PushPopupAsync(Alert, true);
					}
				}
			}
			catch (Exception) { }
		}
		async void GridTue_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (NavigationBar.Title == AppResources.txtNewSchedulerRule)
				{
					//Efetua o efeito de clique no botão
					await GridTue.FadeTo(0.25, 125, Easing.CubicIn);

					if (GridTue.BackgroundColor != Color.FromHex("#AAFFFFFF"))
					{
						GridTue.BackgroundColor = Color.FromHex("#AAFFFFFF");
						ListDaysWeek.Add(AppResources.txtTuesday);
					}
					else
					{
						GridTue.BackgroundColor = Color.FromHex("#33FFFFFF");
						ListDaysWeek.Remove(AppResources.txtTuesday);
					}

					//Efetua o efeito de clique no botão
					await GridTue.FadeTo(1, 125, Easing.CubicIn);

					NavigationBar.IsSaveEnabled = true;
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotPossibleChangeDay, false, true, false);
						await Navigation.PushPopupAsync(Alert, true);
					}
				}
			}
			catch (Exception) { }
		}
		async void GridWed_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (NavigationBar.Title == AppResources.txtNewSchedulerRule)
				{
					//Efetua o efeito de clique no botão
					await GridWed.FadeTo(0.25, 125, Easing.CubicIn);

					if (GridWed.BackgroundColor != Color.FromHex("AAFFFFFF"))
					{
						GridWed.BackgroundColor = Color.FromHex("#AAFFFFFF");
						ListDaysWeek.Add(AppResources.txtWednesday);
					}
					else
					{
						GridWed.BackgroundColor = Color.FromHex("#33FFFFFF");
						ListDaysWeek.Remove(AppResources.txtWednesday);
					}

					//Efetua o efeito de clique no botão
					await GridWed.FadeTo(1, 125, Easing.CubicIn);

					NavigationBar.IsSaveEnabled = true;
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotPossibleChangeDay, false, true, false);
						await Navigation.PushPopupAsync(Alert, true);
					}
				}
			}
			catch (Exception) { }
		}
		async void GridThu_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (NavigationBar.Title == AppResources.txtNewSchedulerRule)
				{
					//Efetua o efeito de clique no botão
					await GridThu.FadeTo(0.25, 125, Easing.CubicIn);

					if (GridThu.BackgroundColor != Color.FromHex("#AAFFFFFF"))
					{
						GridThu.BackgroundColor = Color.FromHex("#AAFFFFFF");
						ListDaysWeek.Add(AppResources.txtThursday);
					}
					else
					{
						GridThu.BackgroundColor = Color.FromHex("#33FFFFFF");
						ListDaysWeek.Remove(AppResources.txtThursday);
					}

					//Efetua o efeito de clique no botão
					await GridThu.FadeTo(1, 125, Easing.CubicIn);

					NavigationBar.IsSaveEnabled = true;
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotPossibleChangeDay, false, true, false);
						await Navigation.PushPopupAsync(Alert, true);
					}
				}
			}
			catch (Exception) { }
		}
		async void GridFri_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (NavigationBar.Title == AppResources.txtNewSchedulerRule)
				{
					//Efetua o efeito de clique no botão
					await GridFri.FadeTo(0.25, 125, Easing.CubicIn);

					if (GridFri.BackgroundColor != Color.FromHex("#AAFFFFFF"))
					{
						GridFri.BackgroundColor = Color.FromHex("#AAFFFFFF");
						ListDaysWeek.Add(AppResources.txtFriday);
					}
					else
					{
						GridFri.BackgroundColor = Color.FromHex("#33FFFFFF");
						ListDaysWeek.Remove(AppResources.txtFriday);
					}

					//Efetua o efeito de clique no botão
					await GridFri.FadeTo(1, 125, Easing.CubicIn);

					NavigationBar.IsSaveEnabled = true;
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotPossibleChangeDay, false, true, false);
						await Navigation.PushPopupAsync(Alert, true);
					}
				}
			}
			catch (Exception) { }
		}
		async void GridSat_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (NavigationBar.Title == AppResources.txtNewSchedulerRule)
				{
					//Efetua o efeito de clique no botão
					await GridSat.FadeTo(0.25, 125, Easing.CubicIn);

					if (GridSat.BackgroundColor != Color.FromHex("#AAFFFFFF"))
					{
						GridSat.BackgroundColor = Color.FromHex("#AAFFFFFF");
						ListDaysWeek.Add(AppResources.txtSaturday);
					}
					else
					{
						GridSat.BackgroundColor = Color.FromHex("#33FFFFFF");
						ListDaysWeek.Remove(AppResources.txtSaturday);
					}

					//Efetua o efeito de clique no botão
					await GridSat.FadeTo(1, 125, Easing.CubicIn);

					NavigationBar.IsSaveEnabled = true;
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotPossibleChangeDay, false, true, false);
						await Navigation.PushPopupAsync(Alert, true);
					}
				}
			}
			catch (Exception) { }
		}
		async void GridSun_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (NavigationBar.Title == AppResources.txtNewSchedulerRule)
				{
					//Efetua o efeito de clique no botão
					await GridSun.FadeTo(0.25, 125, Easing.CubicIn);

					if (GridSun.BackgroundColor != Color.FromHex("#AAFFFFFF"))
					{
						GridSun.BackgroundColor = Color.FromHex("#AAFFFFFF");
						ListDaysWeek.Add(AppResources.txtSunday);
					}
					else
					{
						GridSun.BackgroundColor = Color.FromHex("#33FFFFFF");
						ListDaysWeek.Remove(AppResources.txtSunday);
					}

					//Efetua o efeito de clique no botão
					await GridSun.FadeTo(1, 125, Easing.CubicIn);

					NavigationBar.IsSaveEnabled = true;
				}
				else
				{
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotPossibleChangeDay, false, true, false);
						await Navigation.PushPopupAsync(Alert, true);
					}
				}
			}
			catch (Exception) { }
		}

		async void GridDimmer_Tapped(object sender, EventArgs e)
		{
			try
			{
				// Dimmer, scene and dynamic scene are mutually exclusive. Tapping the option that
				// is already selected does nothing. Selecting this one clears the others and
				// re-enables the Where selection that a dynamic scene destination may have
				// disabled.
				if (GridDimmer.BackgroundColor != Color.FromHex("#88FFFFFF"))
				{
					//Efetua o efeito de clique no botão
					await GridDimmer.FadeTo(0.25, 125, Easing.CubicIn);

					imgDimmer.Source = ImageSource.FromFile("check.png");
					lblDimmer.IsVisible = true;
					imgEditDimmer.IsVisible = true;
					GridDimmer.BackgroundColor = Color.FromHex("#88FFFFFF");

					imgDynamicScene.Source = ImageSource.FromFile("");
					lblDynamicScene.IsVisible = false;
					imgEditDynamicScene.IsVisible = false;
					GridDynamicScene.BackgroundColor = Color.FromHex("#33FFFFFF");

					imgScene.Source = ImageSource.FromFile("");
					lblScene.IsVisible = false;
					imgEditScene.IsVisible = false;
					GridScene.BackgroundColor = Color.FromHex("#33FFFFFF");

					//Efetua o efeito de clique no botão
					await GridDimmer.FadeTo(1, 125, Easing.CubicIn);

					NavigationBar.IsSaveEnabled = true;

					//In case of we were dynamic sheduler, we need to clear the variables
					TemporaryDynamicScene = null;
					isDynamicSceneDestination = false;

					//Enable the setting of new Where selection
					imgWhere.IsEnabled = true;
					boxWhere.IsEnabled = true;
					lblWhere.IsEnabled = true;

					imgWhere.Opacity = 1;
					lblWhere.Opacity = 1;
				}
			}
			catch (Exception) { }
		}
		async void imgEditDimmer_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (imgEditDimmer.IsVisible)
				{
					//Efetua o efeito de clique na imagem
					await imgEditDimmer.ScaleTo(1.30, 50, Easing.Linear);
					await Task.Delay(100);
					await imgEditDimmer.ScaleTo(1, 50, Easing.Linear);

					//Sets the options menu for the dimmer selection
					OptionsMenuPopup Menu = new OptionsMenuPopup(new List<string> { "0%", "10%", "20%", "30%", "40%", "50%", "60%", "70%", "80%", "90%", "100%" }, AppResources.txtSelectDimmer.ToUpper(), AppResources.txtCancel);

					await Navigation.PushPopupAsync(Menu, true);
				}
			}
			catch (Exception) { }
		}

		async void GridScene_Tapped(object sender, EventArgs e)
		{
			try
			{
				// This follows the same exclusive selection rules as GridDimmer_Tapped.
				if (GridScene.BackgroundColor != Color.FromHex("#88FFFFFF"))
				{
					//Efetua o efeito de clique no botão
					await GridScene.FadeTo(0.25, 125, Easing.CubicIn);

					imgScene.Source = ImageSource.FromFile("check.png");
					lblScene.IsVisible = true;
					imgEditScene.IsVisible = true;
					GridScene.BackgroundColor = Color.FromHex("#88FFFFFF");

					imgDynamicScene.Source = ImageSource.FromFile("");
					lblDynamicScene.IsVisible = false;
					imgEditDynamicScene.IsVisible = false;
					GridDynamicScene.BackgroundColor = Color.FromHex("#33FFFFFF");

					imgDimmer.Source = ImageSource.FromFile("");
					lblDimmer.IsVisible = false;
					imgEditDimmer.IsVisible = false;
					GridDimmer.BackgroundColor = Color.FromHex("#33FFFFFF");

					//Efetua o efeito de clique no botão
					await GridScene.FadeTo(1, 125, Easing.CubicIn);

					NavigationBar.IsSaveEnabled = true;

					//In case of we were dynamic sheduler, we need to clear the variables
					TemporaryDynamicScene = null;
					isDynamicSceneDestination = false;

					//Enable the setting of new Where selection
					imgWhere.IsEnabled = true;
					boxWhere.IsEnabled = true;
					lblWhere.IsEnabled = true;

					imgWhere.Opacity = 1;
					lblWhere.Opacity = 1;
				}
			}
			catch (Exception) { }
		}
		async void imgEditScene_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (imgEditScene.IsVisible)
				{
					//Efetua o efeito de clique na imagem
					await imgEditScene.ScaleTo(1.30, 50, Easing.Linear);
					await Task.Delay(100);
					await imgEditScene.ScaleTo(1, 50, Easing.Linear);

					StaticSceneSettingsPopup Menu = new StaticSceneSettingsPopup(true);

					await Navigation.PushPopupAsync(Menu, true);
				}
			}
			catch (Exception) { }
		}

		async void imgEditDynamicScene_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (imgEditDynamicScene.IsVisible)
				{
					//Efetua o efeito de clique na imagem
					await imgEditDynamicScene.ScaleTo(1.30, 50, Easing.Linear);
					await Task.Delay(100);
					await imgEditDynamicScene.ScaleTo(1, 50, Easing.Linear);

					DynamicSceneSettingsPopup Menu = new DynamicSceneSettingsPopup(true);

					await Navigation.PushPopupAsync(Menu, true);
				}
			}
			catch (Exception) { }
		}

		async void imgWhere_Tapped(object sender, EventArgs e)
		{
			try
			{
				if (GridDetails.IsVisible)
				{
					//Efetua o efeito de clique na imagem
					await imgWhere.ScaleTo(1.30, 50, Easing.Linear);
					await Task.Delay(100);
					await imgWhere.ScaleTo(1, 50, Easing.Linear);

					//Clone the list of Destinations for confirmation button
					TemporaryDestinationList = new List<SlotSchedulerDestination>(SlotDestinationList);

					//Opens the page
					await Navigation.PushAsync(new SlotSchedulerDestinationPage(SlotDestinationList,false,false));
				}
			}
			catch (Exception) { }
		}
		//**********************************************************************

		async Task TryToMqttSendCommand()
		{
			try
			{
				// Nothing is sent or connected while the connection is still in its default state.
				if (ConnectionState != CONN_STATE_DEFAULT)
				{
					//Get the current network
					NetworkInfo CurrentNetworkApp = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork);

					//Check if there are commands to send
					if (ListCommands != "")
					{
						//Check if there are connecitions to established
						if (CurrentNetwork.IDNetwork == CurrentNetworkApp.IDNetwork)
						{
							//Split all needed connection to the network
							string[] strCommands = ListCommands.Split(';');
							// ListTopics must hold the same number of entries, in the same order,
							// as ListCommands, because the same index selects the topic and its
							// command.
							string[] strTopics = ListTopics.Split(';');

							//Goes around all connections
							int i = 0;
							// Only the first pending command is sent per call, because the loop
							// body always returns after one send. The 600 ms delay runs before
							// every send attempt.
							while (strCommands[i] != "")
							{
								await Task.Delay(600);
								//Try to send mqtt connection
								if (!App.MqttService.SendMessage(strTopics[i], strCommands[i]))
								{
									// One failed send records this network in ListNetworkError and
									// clears both lists, so the remaining commands are dropped
									// rather than retried.
									ListNetworkError += ("\n" + CurrentNetwork.NetworkName);

									//Confirmations
									ListCommands = ""; ListTopics = "";

									return;
								}

								//Remover the connection
								ListTopics = ListTopics.Remove(0, strTopics[i].Length);
								ListCommands = ListCommands.Remove(0, strCommands[i].Length);

								//Raise event
								Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
								Event.Data = "";
								App.RaiseEvent(this, Event);

								return;
							}
						}
					}
					else
					{
						//Check if there are connecitions to established
						if (CurrentNetwork.IDNetwork == CurrentNetworkApp.IDNetwork)
						{
							// When nothing is queued, this step connects instead of sending.
							TryToMqttConnect();
						}
					}
				}
			}
			catch (Exception) { }
		}
		//Return if last network try to be send it's the last or it's the current
		bool IsLastConnectionError()
		{
			try
			{
				//Define the vars
				int DevicesToControl = 0;
				NetworkInfo AppCurrentNetwork;

				//Add current network to error networks
				ListNetworkError += ("\n" + CurrentNetwork.NetworkName);

				//First check if there are other network to singal the error
				//Get the current network
				string LastNetwork = CurrentNetwork.IDNetwork;
				// The list starts with "\n", so the first element after Split is empty and is not
				// counted. For example, "\nNetA" counts 1 and returns true, and "\nNetA\nNetB"
				// counts 2.
				string[] NetworkError_Split = ListNetworkError.Split('\n');
				foreach (string Sname in NetworkError_Split)
				{
					if (Sname != "")
					{
						DevicesToControl += 1;
					}
				}

				// This network is the only one recorded with an error, so the pending lists are
				// cleared and this counts as the last.
				if (DevicesToControl == 1)
				{
					//Device is the last to connect
					ListTopics = "";
					ListCommands = "";

					return true;
				}

				//Else check if current network is the last
				//Get the current network
				AppCurrentNetwork = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork);

				//If current network is not the last one
				if (CurrentNetwork.IDNetwork != AppCurrentNetwork.IDNetwork && !ListNetworkError.Contains(AppCurrentNetwork.NetworkName))
				{
					//Update the current device
					CurrentNetwork = AppCurrentNetwork;
				}
				else if (LastNetwork == AppCurrentNetwork.IDNetwork)
				{
					ListTopics="";
					ListCommands="";
				}

				return false;
			}
			catch (Exception) { }
			// Reached only when an exception is thrown, which is then treated as if this were the
			// last network.
			return true;
		}
		//Função que trata o evento de receção de mensagens Mqtt
		void MqttEvent(object sender, EventArgs e)
		{
			try
			{
				// Only non-null messages are forwarded, and the raw message becomes the event
				// data.
				if (((MqttEventArgs)e)._message != null)
				{
					//Create a new Event args
					Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
					//Get the response
					Event.Data = ((MqttEventArgs)e)._message;
					//Raise the event
					App.RaiseEvent(this, Event);
				}
			}
			catch (Exception) { }
		}

		//Timer for the connection timeOut
		public bool tick_TimeoutDriverConnect()
		{
			try
			{
				// The timeout check is posted to the main thread, so the value returned below is
				// computed before that check has run.
				Device.BeginInvokeOnMainThread(() =>
				{
					//Check connection timeout
					CheckTimeoutConnect();
				});
			}
			catch (Exception) { }
			//Check App Kill
			return App.CheckTimerEnd();
		}
		private void CheckTimeoutConnect()
		{
			//If subscriber has been subscribed to the timer
			if (App.Timersubscribers.Contains(this.ClassId))
			{
				try
				{
					//Check if timer has ended
					if (TimeoutMqttConnectionCounter > TIMEOUT_CONNECTION_SEC && MqTTConnectionTask != null)
					{
						//Stops the connection dealy
						MqTTConnectionTask = null;

                        if (App.Timersubscribers.Contains(this.ClassId))
                        {
                            //Stop the Timer
                            App.StopTimerForSubscriber(this.ClassId);
                            //Reset the counter
                            TimeoutMqttConnectionCounter = 0;
                        }

                        //Button is release, removing the progress bar and icon
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttFailed);
						App.RaiseEvent(this, Event);
					}

					//incrementa o counter
					TimeoutMqttConnectionCounter += 1;
				}
				catch { }
			}
		}

		//Timer for the connection timeOut
		public bool tick_TimeoutDriverCommunication()
		{
			try
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					//Check communication timeout
					CheckTimeoutCommunication();
				});
			}
			catch (Exception) { }
			//Check App Kill
			return App.CheckTimerEnd();
		}
		private void CheckTimeoutCommunication()
		{
			//If subscriber has been subscribed to the timer
			if (App.Timersubscribers.Contains(this.ClassId))
			{
				try
				{
					//Check if timer has ended
					if (TimeoutMqttCommunicationCounter >= TIMEOUT_COMMUNICATION_SEC)
					{
                        if (App.Timersubscribers.Contains(this.ClassId))
                        {
                            //Stop the Timer
                            App.StopTimerForSubscriber(this.ClassId);
                            //Reset the counter
                            TimeoutMqttCommunicationCounter = 0;
                        }

                        //Button is release, removing the progress bar and icon
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttCommunicationTimeout);
						App.RaiseEvent(this, Event);
					}

					//incrementa o counter
					TimeoutMqttCommunicationCounter += 1;
				}
				catch { }
			}
		}

		protected void MqttConnecting()
		{
			try
			{
				//Check if connection is successful
				if (App.MqttService.ConnectMQTT(GetIpToConnectTo()))
				{
                    // The timer is stopped on both outcomes so that CheckTimeoutConnect cannot
                    // also raise EventMqttFailed after this result.
                    if (App.Timersubscribers.Contains(this.ClassId))
                    {
                        //Stop the Timer
                        App.StopTimerForSubscriber(this.ClassId);
                        //Reset the counter
                        TimeoutMqttConnectionCounter = 0;
                    }

                    //Sends the event of succes
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttConnected);
					App.RaiseEvent(this, Event);
				}
				else
				{
                    if (App.Timersubscribers.Contains(this.ClassId))
                    {
                        //Stop the Timer
                        App.StopTimerForSubscriber(this.ClassId);
                        //Reset the counter
                        TimeoutMqttConnectionCounter = 0;
                    }

                    //Button is release, removing the progress bar and icon
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttFailed);
					App.RaiseEvent(this, Event);
				}
			}
			catch (Exception) { }
		}

		//Gets the scene selected
		private int GetSceneIdFromName(string SceneSelected)
		{
			try
			{
				// Scene ids 1 to 10 are tried in order, and the first id whose resolved name
				// equals SceneSelected wins. Returns 0 when nothing matches or on any exception.
				int TotalNumber = 10;
				string Name = "";
				bool Equal = true;
				bool isFound;
				string NameSelected;

				//As it as a Dynamic Scene it's id goes from 1 to 10
				for (int i = 1; i <= TotalNumber; i++)
				{
					switch (i)
					{
						// Every case builds the same "<txtStaticScene> i" text as the default.
						case 1: NameSelected = (AppResources.txtStaticScene + " 1"); break;
						case 2: NameSelected = (AppResources.txtStaticScene + " 2"); break;
						case 3: NameSelected = (AppResources.txtStaticScene + " 3"); break;
						default: NameSelected = (AppResources.txtStaticScene + " " + i.ToString()); break;
					}

					//Check if the Scene is saved in all devices, to see if it's the name and not "Scene 3.1"
					Name = "";
					Equal = true;
					isFound = false;
					foreach (LampDetails Lamp in App.CurrentConfiguration.GetLampsInNetwork())
					{
						isFound = false;

						int j;
						for (j = 0; j < Lamp.ListLampDrivers[0].ListDriverScenes.Count; j++)
						{
							//Finds scene in this lamp
							if (Lamp.ListLampDrivers[0].ListDriverScenes[j].BllIdScene == i)
							{
								//Scene found
								isFound = true;

								//Get Name it is the first time it is readed
								if (Name == "")
								{
									Name = Lamp.ListLampDrivers[0].ListDriverScenes[j].BllNameScene;
								}

								break;
							}
						}

						//only if the scene is found
						if (isFound)
						{
							// j still indexes the matching scene here because the inner loop exits
							// with break as soon as it finds one.
							if (Name == Lamp.ListLampDrivers[0].ListDriverScenes[j].BllNameScene)
								continue;
							else
							{
								Equal = false;
								break;
							}
						}
						else
						{
							Equal = false;
						}
					}

					if (Equal && Name != "")
					{
						NameSelected = Name;
					}

					//Check if scene is the same we are trying to get
					if (NameSelected == SceneSelected)
					{
						//We want the get the scene id
						return i;
					}
				}
			}
			catch (Exception) { }
			return 0;
		}

		//return the number of Minigw
		private int GetNumberOfMiniGwInNetwork()
		{
			try
			{
				//Vars
				int NumberOfMiniGw = 0;

				if (App.CurrentConfiguration != null)
				{
					//Goes around the Network and get the number of Mini Gw and old gw in the network
					foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
					{
						foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
						{
							// Each driver whose BllSName contains "MGW" counts once, so a lamp
							// with several such drivers adds several. A null configuration gives
							// 0.
							if (Driver.BllSName.Contains("MGW"))
							{
								//We have one Mini Gw
								NumberOfMiniGw += 1;
							}
						}
					}
				}

				return NumberOfMiniGw;
			}
			catch (Exception) { return 0; }
		}
		//return the number of old Gw's
		private int GetNumberOfOldGwInNetwork()
		{
			try
			{
				//Vars
				int NumberOfOldGw = 0;

				if (App.CurrentConfiguration != null)
				{
					//Goes around the Network and get the number of Mini Gw and old gw in the network
					foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
					{
						foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
						{
							// This is counted the same way as the mini gateways, using "GTW".
							if (Driver.BllSName.Contains("GTW"))
							{
								//We have one Old Gw
								NumberOfOldGw += 1;
							}
						}
					}
				}

				return NumberOfOldGw;
			}
			catch (Exception) { return 0; }
		}
		//Returns the lamp with the respective Sname
		private LampDetails GetLampBySname(string strSname)
		{
			try
			{
				//Goes around the Network and get the number of Mini Gw and old gw in the network
				foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
				{
					foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
					{
						// This is a substring match, and the first lamp with any matching driver
						// is returned.
						if (Driver.BllSName.Contains(strSname))
						{
							return Lamp;
						}
					}
				}
				return null;
			}
			catch (Exception) { return null; }
		}
		//Gets the IP with which the Draderex app should connect 
		private string GetIpToConnectTo()
		{
			try
			{
				//If the Number of MGW is 1 and old Gw is 0, then it will connect to MGW
				if (GetNumberOfMiniGwInNetwork() == 1 && GetNumberOfOldGwInNetwork() == 0)
				{
					if (GetLampBySname("MGW").DCHPIpAddress == App.Settings.IPAddressNewGateway)
					{
						return App.Settings.IPAddressNewGateway;
					}
					else
					{
						return GetLampBySname("MGW").DCHPIpAddress;
					}
				}
				//If the Number of MGW is 0 and old Gw is 1, then it will connect to old GW
				else if (GetNumberOfMiniGwInNetwork() == 0 && GetNumberOfOldGwInNetwork() == 1)
				{
					return App.Settings.IPAddressOldGateway;
				}
				else
				{
					// Any other mix, including none or several gateways, gives an empty address.
					return "";
				}
			}
			catch (Exception) { return ""; }
		}
	}
}
