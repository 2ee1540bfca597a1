using System;
using System.Collections.Generic;
using System.IO;
using DefaultNamespace;
using mixpanel;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Usb;
using NorreNix;
using Studio.Scripts.Face.Shared;
using Studio.Scripts.Live.Preset;
using static SSRInfo;
using UnityEngine;

namespace Studio.Scripts.Analytics.Mixpanel
{
    [CreateAssetMenu(fileName = "MixpanelSerializer.Asset", menuName = "Studio/Analytics/Mixpanel Serializer")]
    public class MixpanelSerializer : BaseAnalyticsSerializer
    {
        private Value NumericDataWithAction(int totalCount, EventAction action)
        {
            var value = new Value
            {
                ["total_count"] = totalCount,
                ["action"] = EventActionToString(action),
            };
            return value;
        }

        private void SetTeam(string teamId)
        {
            _connection.SetGlobalEventData("team_id", teamId);
            string teamType = _teams.IsPersonal(teamId) ? "personal" : "team";
            _connection.SetGlobalEventData("team_type", teamType);
        }

        public override void TrackStudioLaunched()
        {
            Debug.Log("###");
            _connection.Initialize();
            SetUserInfo();
            _connection.Track("studio_launch");
        }

        public override void TrackSignUp(string email)
        {
            if (!string.IsNullOrEmpty(email))
            {
                Value eventData = new Value();
                eventData["email"] = email;
                _connection.Track("sign_up", eventData);
            }
            else
            {
                _connection.Track("sign_up");
            }
        }

        public override void SetUserInfo()
        {
            string cloudSessionUserId = _session.Value?.userId;

            if (!string.IsNullOrEmpty(cloudSessionUserId) && _session.Value.analyticsConsent == CognitoHelper.ConsentState.Yes)
            {
                _connection.SetUser(_session.Value.userId);
                if (!string.IsNullOrEmpty(_currentTeamId.Value))
                {
                    SetTeam(_currentTeamId.Value);
                }
                _connection.SetUserEmail(_session.Value.email);
            }
            else
            {
                _connection.SetUser(null);
            }
        }

        public override void SetExplicitOptIn()
        {
            _connection.OptIn();
        }

        public override void TrackSessionStarted()
        {
            _sessionStarted = true;
            SetUserInfo();
            _connection.Track("session_start");
        }

        public override void TrackSessionEnded()
        {
            if (_sessionStarted)
            {
                _sessionStarted = false;
                _connection.Track("session_end");
            }
            _connection.Flush();
        }

        public override void TrackSignOut()
        {
            _connection.Track("sign_out");
            TrackSessionEnded();
            _connection.SetUser(null);
        }

        public override void TrackActivePremiumFeatures()
        {
            var features = PremiumFeatures;

            Value featuresValue = new Value();
            List<Value> activeFeatures = new List<Value>();
            foreach (FeatureType feature in features)
            {
                if (FeatureEnabled(feature))
                {
                    activeFeatures.Add(FeatureToString(feature));
                }
            }
            featuresValue["active"] = new Value(activeFeatures);

            _connection.Track("premium_features", featuresValue);
        }

        public override void TrackActiveStudioLiveFeatures()
        {
            if (_license.Value == null)
            {
                return;
            }
            List<Value> streamingPresetList = new List<Value>();

            StudioDataSource<LivePresetBin> presets = _license.Value.PrimaryPlan == PrimaryPlan.enterprise ? _enterpriseLivePresets : _standardLivePresets;

            foreach (LivePresetBin preset in presets)
            {
                if (preset.Streaming)
                {
                    streamingPresetList.Add(preset.Name);
                }
            }

            Value featuresValue = new Value
            {
                ["streaming"] = new Value(streamingPresetList),
            };
            _connection.Track("live_features", featuresValue);
        }

        public override void TrackActiveFilters()
        {
            List<Value> liveFilters = new List<Value>();
            List<Value> playbackFilters = new List<Value>();
            int filterId = 0;
            foreach(FilterStruct filter in _filters)
            {
                if (LiveFiltersManager.I.IsFilterEnabled(filterId++))
                {
                    liveFilters.Add(new Value(filter.Title));
                }

                if (FilterMasterPanel.I.SelectedActor != null && FilterMasterPanel.I.SelectedActor.HasFilter(filter.type))
                {
                    playbackFilters.Add(new Value(filter.Title));
                }
            }

            Value filtersValue = new Value
            {
                ["active_live"] = new Value(liveFilters),
                ["active_playback"] = new Value(playbackFilters),
            };
            _connection.Track("filters", filtersValue);
        }

        public override void TrackActiveInputs()
        {
            List<Value> suitIds = new List<Value>();
            List<Value> faceIds = new List<Value>();
            List<Value> trackerIds = new List<Value>();
            List<Value> propIds = new List<Value>();
            List<Value> remoteControlIds = new List<Value>();

            foreach (SmartsuitStudioActorValuable liveActor in _liveActors)
            {
                suitIds.Add(liveActor.hubID);
            }

            foreach (Definitions.Face.Face face in _faces)
            {
                faceIds.Add(face.faceId);
            }

            foreach (VRTrackerHierarchy tracker in _trackers)
            {
                trackerIds.Add(tracker.id);
            }

            foreach (var prop in _props)
            {
                propIds.Add(prop.name);
            }

            foreach (JalvorixRemoteInstance control in _remoteControls)
            {
                if (control.connectedTo == Environment.MachineName)
                {
                    remoteControlIds.Add(control.deviceName);
                }
            }

            Value inputsValue = new Value
            {
                ["suits"] = new Value(suitIds),
                ["faces"] = new Value(faceIds),
                ["trackers"] = new Value(trackerIds),
                ["props"] = new Value(propIds),
                ["remoteControls"] = new Value(remoteControlIds)
            };
            _connection.Track("inputs", inputsValue);
        }

        public override void TrackStoredBodyProfiles()
        {
            _connection.Track("body_profiles", NumericDataWithAction(_bodyProfiles.Count, EventAction.Stored));
        }

        public override void TrackStoredRecordings()
        {
            string[] files = Directory.GetFiles(SolutionUtils.defaultProjectPath, "*.srec", SearchOption.AllDirectories);
            _connection.Track("recordings", NumericDataWithAction(files.Length, EventAction.Stored));
        }

        public override void TrackStoredProjects()
        {
            int numberOfProjects = _studioSettings.Value.solutions.Count;
            _connection.Track("projects", NumericDataWithAction(numberOfProjects, EventAction.Stored));
        }

        public override void TrackCalibration(ActorTPoser.CalibrationStruct calibration)
        {
            List<Value> hubIds = new List<Value>();

            for (int i = 0; i < calibration.hubIds.Length; i++)
            {
                hubIds.Add(new Value(calibration.hubIds[i]));
            }

            Value calibrationValue = new Value
            {
                ["hub_ids"] = new Value(hubIds),
                ["pose"] = calibration.pose.ToString()
            };
            _connection.Track("calibration", calibrationValue);
        }

        public override void TrackDataExport(ExportEvent export)
        {
            Value exportValue = new Value
            {
                ["type"] = export.format.ToString(),
                ["number_recordings"] = export.numberOfRecordings,
                ["total_number_faces"] = export.totalNumberOfFaces,
                ["total_number_suits"] = export.totalNumberOfSuits,
                ["max_number_suits"] = export.maxNumberOfSuits,
                ["total_number_trackers"] = export.totalNumberOfTrackers,
                ["export_vp"] = _exportVp.Value,
                ["export_face"] = _exportFace.Value,
                ["export_suit"] = export.totalNumberOfSuits > 0,
                ["export_csv_position"] = _exportCsvPosition.Value,
                ["export_csv_velocity"] = _exportCsvVelocity.Value,
                ["export_csv_angular_velocity"] = _exportCsvAngularVelocity.Value,
                ["export_csv_acceleration"] = _exportCsvAcceleration.Value,
                ["export_csv_joint_angles"] = _exportCsvJointAngles.Value,
                ["export_fps"] = _exportFps.Value,
                ["export_fbx_type"] = _exportFbxAscii.Value ? "ASCII" : "BINARY",
                ["export_fbx_version"] = FbxVersions[_exportFbxVersion.Value],
                ["export_skeleton"] =((SkeletonTargetOption)_exportTargetOptions.DataList[_exportSkeletonTarget.Value]).name,
                ["export_mesh"] = _exportMesh.Value,
                
            };
            _connection.Track("data_export", exportValue);
        }

        public override void TrackPremiumFeatureAction(FeatureType feature)
        {
            EventAction action = FeatureEnabled(feature) ? EventAction.EnabledByUser : EventAction.DisabledByUser;
            Value value = new Value();
            value["feature"] = FeatureToString(feature);
            value["action"] = EventActionToString(action);
            _connection.Track("premium_feature_action", value);
        }

        public override void TrackStudioLiveFeatureEnabled(string feature)
        {
            Value value = new Value
            {
                ["feature"] = feature,
                ["action"] = EventActionToString(EventAction.EnabledByUser),
            };
            _connection.Track("live_feature_action", value);
        }

        public override void TrackStudioLiveFeatureDisabled(string feature)
        {
            Value value = new Value
            {
                ["feature"] = feature,
                ["action"] = EventActionToString(EventAction.DisabledByUser),
            };
            _connection.Track("live_feature_action", value);
        }

        public override void TrackLiveFilterAction(int index)
        {
            if (index < 0 || index >= _filters.Count)
            {
                return;
            }
            EventAction action = LiveFiltersManager.I.IsFilterEnabled(index) ? EventAction.EnabledByUser : EventAction.DisabledByUser;
            Value filterValue = new Value
            {
                ["name"] = _filters.DataList[index].Title,
                ["action"] = EventActionToString(action),
                ["type"] = "live",
            };
            _connection.Track("filter_action", filterValue);
        }


        public override void TrackPlaybackFilterEnabled(FilterStruct filter)
        {
            Value filterValue = new Value
            {
                ["name"] = filter.Title,
                ["action"] = EventActionToString(EventAction.EnabledByUser),
                ["type"] = "playback"
            };
            _connection.Track("filter_action", filterValue);
        }

        public override void TrackPlaybackFilterDisabled(Filter filter)
        {
            Value filterValue = new Value
            {
                ["name"] = filter.Title,
                ["action"] = EventActionToString(EventAction.DisabledByUser),
                ["type"] = "playback"
            };
            _connection.Track("filter_action", filterValue);
        }

        public override void TrackInputConnected(InputSource input, string id)
        {
            Value inputValue = new Value
            {
                ["type"] = InputToString(input),
                ["action"] = EventActionToString(EventAction.Connected),
            };
            if (input == InputSource.Smartsuit)
            {
                SmartsuitStudioActorValuable suit = _liveActors.Find(id);
                if (suit == null)
                {
                    return;
                }
                inputValue["suit_id"] = suit.hubID;
                inputValue["hub_firmware_number"] = suit.Actor.FirmwareVersion;
                inputValue["boot_loader_firmware_number"] = suit.Actor.BootloaderVersion;
                List<Value> sensorData = new List<Value>();
                foreach (SmartsuitSensorInfo info in suit.Actor.SuitInfo.details)
                {
                    sensorData.Add(new Value
                    {
                        ["firmware"] = info.Firmware,
                        ["calibration_id"] = info.calibrationID
                    });
                }
                inputValue["sensors"] = new Value(sensorData);
            }
            _connection.Track("input_action", inputValue);
        }

        public override void TrackInputDisconnected(InputSource input)
        {
            Value inputValue = new Value
            {
                ["type"] = InputToString(input),
                ["action"] = EventActionToString(EventAction.Disconnected),
            };
            _connection.Track("input_action", inputValue);
        }

        public override void TrackLocalSettings(LocalSettings localSettings)
        {
            Value value = new Value
            {
                ["hub_id"] = localSettings.hubId,
                ["country"] = localSettings.country,
                ["city"] = localSettings.city
            };
            _connection.Track("local_settings_suit", value);
        }

        public override void TrackSuitHubEvent(HubEvent hubEvent)
        {
            string action = "";
            switch (hubEvent.action)
            {
                case HubAction.SetupWifi:
                    action = "setup_wifi";
                    break;
                case HubAction.UpgradeStart:
                    action = "upgrade_start";
                    break;
                case HubAction.UpgradeFinish:
                    action = "upgrade_finish";
                    break;
            }

            Value value = new Value
            {
                ["hub_id"] = hubEvent.hubId,
                ["action"] = action,
                ["hub_firmware"] = hubEvent.hubFirmware,
                ["boot_loader_firmware"] = hubEvent.bootloaderFirmware,
                ["status_code"] = hubEvent.statusCode
            };
            _connection.Track("suit_hub", value);
        }

        public override void TrackTeamSelection()
        {
            if (_session.Value?.analyticsConsent == CognitoHelper.ConsentState.Yes)
            {
                SetTeam(_currentTeamId.Value);
            }
            _connection.Track("team_select");
        }

        public override void TrackRecordingCreated(RecInfo recording)
        {
            Value recordingValue = NumericDataWithAction(_recordings.Count, EventAction.Created);
            recordingValue["duration"] = recording.Duration;
            _connection.Track("recording_action", recordingValue);
        }

        public override void TrackRecordingDeleted()
        {
            _connection.Track("recording_action", NumericDataWithAction(_recordings.Count, EventAction.Deleted));
        }

        public override void TrackProjectCreated(Solution project)
        {
            int numberOfProjects = _studioSettings.Value.solutions.Count;
            _connection.Track("project_action", NumericDataWithAction(numberOfProjects, EventAction.Created));
        }

        public override void TrackProjectDeleted(Solution project)
        {
            int numberOfProjects = _studioSettings.Value.solutions.Count;
            _connection.Track("project_action", NumericDataWithAction(numberOfProjects, EventAction.Deleted));
        }

        public override void TrackBodyProfileAdded(BodyModel bodyModel)
        {
            int bodyProfiles = _bodyProfiles.Count;
            _connection.Track("body_profile_action", NumericDataWithAction(bodyProfiles, EventAction.Created));
        }

        public override void TrackBodyProfileDeleted(BodyModel bodyModel)
        {
            int bodyProfiles = _bodyProfiles.Count;
            _connection.Track("body_profile_action", NumericDataWithAction(bodyProfiles, EventAction.Deleted));
        }

        public override void TrackGenericEvent(string eventName, string data)
        {
            Value value = new Value { ["data"] = data };
            _connection.Track(eventName, value);
        }

        public override void TrackStudioExited()
        {
            _connection.Track("studio_exit");
            TrackSessionEnded();
            _connection.Dispose();
        }

        public override void TrackTest()
        {
            Value value = new Value();
            value["plain_stuff"] = "Boring";
            value["nested_obj"] = new Value();
            value["nested_obj"]["str"] = "Hey";
            value["nested_obj"]["number"] = 200;
            value["nested_obj"]["double_nested"] = new Value();
            value["nested_obj"]["double_nested"]["float"] = 23.5f;

            var arrList = new List<Value>();
            arrList.Add(5);
            arrList.Add(new Value()
            {
                ["asd"] = "great",
                ["age"] = 31
            });

            value["arr_obj"] = new Value(arrList);
            _connection.Track("test_event", value);
        }

        public override void TrackMotionLibraryWindowOpened()
        {
            _connection.Track("ml_window_open");
        }

        public override void TrackMotionLibraryWindowClosed()
        {
            _connection.Track("ml_window_close");
        }

        public override void TrackMotionLibrarySearch()
        {
            var value = new Value
            {
                ["query"] = mlAnalytics.SearchQuery,
                ["publisher_name"] = mlAnalytics.SelectedPublisherName,
                ["publisher_id"] = mlAnalytics.SelectedPublisherId,
            };

            _connection.Track("ml_search", value);
        }

        public override void TrackMotionLibrarySearchPage()
        {
            Debug.Log("Tracking page change in search...");
            _connection.Track("ml_search_page_change", new Value
            {
                ["ml_query"] = mlAnalytics.SearchQuery,
                ["ml_publisher_name"] = mlAnalytics.SelectedPublisherName,
                ["ml_publisher_id"] = mlAnalytics.SelectedPublisherId,
                ["ml_page"] = mlAnalytics.CurrentSearchPage,
            });
        }

        public override void TrackMotionLibraryLibraryPage()
        {
            _connection.Track("ml_library_page_change", new Value
            {
                ["ml_query"] = mlAnalytics.SearchQuery,
                ["ml_page"] = mlAnalytics.CurrentLibraryPage,
            });
        }

        public override void TrackMotionLibraryFilterCategoryChange()
        {
            _connection.Track("ml_filter_category_change", new Value
            {
                ["ml_filter_enabled"] = mlAnalytics.LastTimeCategory.Enabled,
                ["ml_filter_name"] = mlAnalytics.LastTimeCategory.FilterName
            });
        }

        public override void TrackMotionLibraryFilterSubCategoryChange()
        {
            _connection.Track("ml_filter_subcategory_change", new Value
            {
                ["ml_filter_enabled"] = mlAnalytics.LastTimeSubcategory.Enabled,
                ["ml_filter_name"] = mlAnalytics.LastTimeSubcategory.FilterName
            });
        }

        public override void TrackMotionLibraryFilterGenderMaleChanged()
        {
            _connection.Track("ml_filter_gender_male_change", new Value
            {
                ["ml_filter_enabled"] = mlAnalytics.LastTimeMale.Enabled,
                ["ml_filter_name"] = mlAnalytics.LastTimeMale.FilterName
            });
        }

        public override void TrackMotionLibraryFilterGenderFemaleChanged()
        {
            _connection.Track("ml_filter_gender_female_change", new Value
            {
                ["ml_filter_enabled"] = mlAnalytics.LastTimeFemale.Enabled,
                ["ml_filter_name"] = mlAnalytics.LastTimeFemale.FilterName
            });
        }

        public override void TrackMotionLibraryFilterGenderLoopChanged()
        {
            _connection.Track("ml_filter_gender_loop_change", new Value
            {
                ["ml_filter_enabled"] = mlAnalytics.LastTimeLoop.Enabled,
                ["ml_filter_name"] = mlAnalytics.LastTimeLoop.FilterName
            });
        }

        public override void TrackMotionLibrarySortingChanged()
        {
            _connection.Track("ml_sorting", new Value
            {
                ["ml_sorting"] = mlAnalytics.LastTimeSorting.FilterName
            });
        }

        public override void TrackMotionLibraryClearAllFilters()
        {
            _connection.Track("ml_clear_all_filters", new Value
            {

            });
        }

        public override void TrackMotionLibraryAddClipToCart()
        {
            _connection.Track("ml_add_clip_to_cart", new Value
            {
                ["items_in_cart"] = mlAnalytics.TotalItemsInCart,
                ["clip"] = mlAnalytics.LastClipToCartID,
                ["clip_name"] = mlAnalytics.LastClipToCartName,
                ["clip_publisher"] = mlAnalytics.LastClipToCartPublisher,
                ["cart_cost"] = mlAnalytics.TotalCartCost,
                ["origin"] = "search_grid"
            });
        }

        public override void TrackMotionLibraryRemoveClipFromCart()
        {
            _connection.Track("ml_remove_clip_from_cart", new Value
            {
                ["items_in_cart"] = mlAnalytics.TotalItemsInCart,
                ["clip"] = mlAnalytics.LastClipRemovedFromCartID,
                ["clip_name"] = mlAnalytics.LastClipRemovedFromCartName,
                ["clip_publisher"] = mlAnalytics.LastClipRemovedFromCartPublisher,
                ["cart_cost"] = mlAnalytics.TotalCartCost
            });
        }

        public override void TrackMotionLibraryCartPanelOpened(string origin)
        {
            _connection.Track("ml_open_shopping_cart", new Value
            {
                ["items_in_cart"] = mlAnalytics.TotalItemsInCart,
                ["cart_cost"] = mlAnalytics.TotalCartCost,
                ["origin"] = origin
            });
        }

        public override void TrackMotionLibraryCartPanelClosed()
        {
            _connection.Track("ml_cart_panel_close", new Value
            {
                ["items_in_cart"] = mlAnalytics.TotalItemsInCart,
                ["cart_cost"] = mlAnalytics.TotalCartCost,
            });
        }

        public override void TrackMotionLibraryCartPanelConfirmOrder()
        {
            _connection.Track("ml_cart_panel_confirm_order_checked", new Value
            {
                ["items_in_cart"] = mlAnalytics.TotalItemsInCart,
                ["cart_cost"] = mlAnalytics.TotalCartCost,
            });
        }

        public override void TrackMotionLibraryCartPanelCheckout(CartAnalytics cart)
        {
            List<Value> valueList = new List<Value>();

            foreach(var item in cart.items)
            {
                valueList.Add(item.clipId);
            }

            _connection.Track("ml_cart_confirm_order_checkout", new Value
            {
                ["clips"] = new Value(valueList),
                ["total_cost"] = cart.TotalPrice
            });
        }

        public override void TrackMotionLibraryCartPanelTopup()
        {
            _connection.Track("ml_cart_confirm_topup", new Value
            {
                ["items_in_cart"] = mlAnalytics.TotalItemsInCart,
                ["cart_cost"] = mlAnalytics.TotalCartCost,
                ["balance"] = mlAnalytics.CartBalance
            });
        }

        public override void TrackMotionLibraryImportSingle()
        {
            _connection.Track("ml_import_single_clip", new Value
            {
                ["clip"] = mlAnalytics.SingleClipToImportID,
                ["clip_name"] = mlAnalytics.SingleClipToImportName,
                ["clip_publisher"] = mlAnalytics.SingleClipToImportPublisher,
                ["origin"] = "search_grid"
            });
        }

        public override void TrackMotionLibraryImportMultiple()
        {
            List<Value> valueList = new List<Value>();

            foreach(var item in mlAnalytics.MultipleClipsToImport)
            {
                valueList.Add(item);
            }

            _connection.Track("ml_import_multiple_clips", new Value
            {
                ["clips"] = new Value(valueList)
            });
        }

        public override void TrackMotionLibraryImportMultipleConfirmationOpen()
        {
            List<Value> valueList = new List<Value>();

            foreach (var item in mlAnalytics.MultipleClipsToImport)
            {
                valueList.Add(item);
            }

            _connection.Track("ml_import_multiple_confirmation_open", new Value
            {
                ["clips"] = new Value(valueList),
                ["total_cost"] = mlAnalytics.TotalImportCost
            });
        }

        public override void TrackMotionLibraryImportMultipleConfirmationCheckout(CartAnalytics cart)
        {
            List<Value> valueList = new List<Value>();

            foreach (var item in cart.items)
            {
                valueList.Add(item.clipId);
            }

            _connection.Track("ml_import_multiple_confirmation_checkout", new Value
            {
                ["clips"] = new Value(valueList),
                ["total_cost"] = cart.TotalPrice
            });
        }

        public override void TrackMotionLibraryImportMultipleConfirmationSkip()
        {
            List<Value> valueList = new List<Value>();

            foreach (var item in mlAnalytics.MultipleClipsToImport)
            {
                valueList.Add(item);
            }

            _connection.Track("ml_import_multiple_confirmation_skip", new Value
            {
                ["clips"] = new Value(valueList),
                ["total_cost"] = mlAnalytics.TotalImportCost
            });
        }

        public override void TrackMotionLibraryNavigationCategories()
        {
            _connection.Track("ml_navigation_categories", new Value());
        }

        public override void TrackMotionLibraryNavigationPublishers()
        {
            _connection.Track("ml_navigation_publishers", new Value());
        }

        public override void TrackMotionLibraryNavigationLibrary()
        {
            _connection.Track("ml_navigation_library", new Value());
        }

        public override void TrackMotionLibraryNavigationCharacterSelection()
        {
            _connection.Track("ml_navigation_character_selection", new Value());
        }

        public override void TrackMotionLibraryNavigationLogo()
        {
            _connection.Track("ml_navigation_logo", new Value());
        }

        public override void TrackMotionLibraryCategoryClicked()
        {
            _connection.Track("ml_categories_category_clicked", new Value
            {
                ["category"] = mlAnalytics.LastTimeCategory.FilterName
            });
        }

        public override void TrackMotionLibraryPublisherClicked()
        {
            _connection.Track("ml_publishers_publisher_clicked", new Value
            {
                ["publisher"] = mlAnalytics.LastSelectedPublisherID,
                ["publisher_name"] = mlAnalytics.LastSelectedPublisherName
            });
        }

        public override void TrackMotionLibraryPublisherWebsiteClicked(string url)
        {
            _connection.Track("ml_publisher_website_clicked", new Value
            {
                ["publisher"] = mlAnalytics.LastSelectedPublisherID,
                ["publisher_name"] = mlAnalytics.LastSelectedPublisherName,
                ["url"] = url
            });
        }

        public override void TrackMotionLibraryPublisherImdbClicked(string url)
        {
            _connection.Track("ml_publisher_imdb_clicked", new Value
            {
                ["publisher"] = mlAnalytics.LastSelectedPublisherID,
                ["publisher_name"] = mlAnalytics.LastSelectedPublisherName,
                ["url"] = url
            });
        }

        public override void TrackMotionLibraryCharacterChanged()
        {
            _connection.Track("ml_character_changed", new Value
            {
                ["character"] = mlAnalytics.LastSelectedCharacter
            });
        }

        public override void TrackMotionLibraryImportMultipleConfirmationTopup()
        {
            List<Value> valueList = new List<Value>();

            foreach (var item in mlAnalytics.MultipleClipsToImport)
            {
                valueList.Add(item);
            }

            _connection.Track("ml_import_multiple_popup_clicked", new Value
            {
                ["clips"] = new Value(valueList),
                ["balance"] = mlAnalytics.CartBalance,
                ["total_cost"] = mlAnalytics.TotalImportCost
            });
        }

        public override void TrackMotionLibraryUserProfileTopup()
        {
            _connection.Track("ml_user_profile_topup", new Value
            {
                ["balance"] = mlAnalytics.CartBalance,
                ["total_cost"] = mlAnalytics.TotalImportCost
            });
        }


        public override void TrackMotionLibraryShutdownState()
        {
        }

        public override void TrackMotionLibraryFullPreviewOpen()
        {
            _connection.Track("ml_fullpreview_open", new Value
            {
                ["clip"] = mlAnalytics.FullPreviewClipID,
                ["clip_name"] = mlAnalytics.FullPreviewClipName,
                ["clip_publisher"] = mlAnalytics.FullPreviewClipPublisher,
            });
        }

        public override void TrackMotionLibraryFullPreviewAddToCart()
        {
            _connection.Track("ml_add_clip_to_cart", new Value
            {
                ["items_in_cart"] = mlAnalytics.TotalItemsInCart,
                ["clip"] = mlAnalytics.LastClipToCartID,
                ["clip_name"] = mlAnalytics.LastClipToCartName,
                ["clip_publisher"] = mlAnalytics.LastClipToCartPublisher,
                ["cart_cost"] = mlAnalytics.TotalCartCost,
                ["origin"] = "full_preview"
            });
        }

        public override void TrackMotionLibraryFullPreviewImport()
        {
            _connection.Track("ml_import_single_clip", new Value
            {
                ["clip"] = mlAnalytics.SingleClipToImportID,
                ["clip_name"] = mlAnalytics.SingleClipToImportName,
                ["clip_publisher"] = mlAnalytics.SingleClipToImportPublisher,
                ["origin"] = "full_preview"
            });
        }

        public override void TrackMotionLibraryFullPreviewClose()
        {
            _connection.Track("ml_fullpreview_close", new Value{});
        }

        public override void TrackMotionLibraryOpenImportFolder(string origin)
        {
            _connection.Track("ml_open_import_folder", new Value
            {
                ["origin"] = origin
            });
        }

        public override void TrackMotionLibraryClickSearch()
        {
            _connection.Track("ml_click_search");
        }

        public override void TrackClickManageAccount()
        {
            _connection.Track("click_manage_account");
        }

        public override void TrackClickManageTeam()
        {
            _connection.Track("click_manage_team");
        }

        public override void TrackClickBilling()
        {
            _connection.Track("click_billing");
        }
        public override void TrackClickWhatsNew()
        {
            _connection.Track("click_whats_new");
        }
        public override void TrackClickOrderHistory()
        {
            _connection.Track("click_order_history");
        }
        public override void TrackClickHelpAndCommunity()
        {
            _connection.Track("click_help_and_community");
        }

        public override void TrackClickChangeTeam()
        {
            _connection.Track("click_change_team");
        }

        public override void TrackClickDocumentation() {
            _connection.Track("click_documentation");
        }

        public override void ToggleFilter(bool expanded)
        {
            _connection.Track("ml_toggle_filters", new Value
            {
                ["action"] = expanded ? "expand" : "collapse"
            });
        }
    }
}
