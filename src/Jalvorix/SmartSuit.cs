using UnityEngine;
using NorreNix;
using Jalvorix.Structs;
using UnityEngine.Video;
using Jalvorix;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Jalvorix
{
    namespace Smartsuit
    {
        namespace Studio
        {
            public class SmartsuitLocalization : StudioActorBehavior<SmartsuitStudioActor>
            {
                [SerializeField]
                StudioEventLocalSettings _localSettingsEvent;


                enum State
                {
                    INIT,
                    ASKING,
                    LOCALIZE,
                    WAITING
                }
                Notification askNotif;
                Notification resultNotif;

                GeoCity lastCity;
                GeoCity city;

                State state;

                bool doItAnyway = false;

                void Start()
                {
                    base.Start();

                    lastCity = new GeoCity();
                }

                public void ApplyChangesIfNeeded()
                {
                    doItAnyway = true;
                }

                protected override void OnReserect()
                {
                    state = State.ASKING;
                }

                protected override void OnDeath()
                {
                    if (resultNotif && !resultNotif.Closing)
                    {
                        resultNotif.Cancel(false);
                    }
                    state = State.INIT;
                }

                void Update()
                {
                    if (!UI_Loader.FullyLoaded) return;

                    switch (state)
                    {
                        case State.INIT:
                            var i = Mathf.Max(0, Sources.cities.GetIndex(GetSetting<string>(SolutionSettingsManager.Setting.studio_city)));
                            city = Sources.cities.Data[i];
                            state = State.ASKING;
                            break;
                        case State.ASKING:
                            if (city == null)
                            {
                                state = State.INIT;
                            }
                            else
                            {
                                if (doItAnyway)
                                {
                                    doItAnyway = false;
                                    if (askNotif)
                                    {
                                        askNotif.Cancel(false);
                                    }
                                    state = State.LOCALIZE;
                                }
                                else
                                {
                                    if (actor.GotGeoInfo && actor.actorAlive && actor.FPS > 0)
                                    {
                                        if (actor.geoInfo.latitude != city.latitude || actor.geoInfo.longitude != city.longitude)
                                        {
                                            if (!askNotif && (lastCity.latitude != city.latitude || lastCity.longitude != city.longitude))
                                            {
                                                lastCity = city;

                                                askNotif = ShowNotification(new NotificationOptions(
                                                        "Do you want to use Smartsuit " + actor.HubID + " in " + city.country + ", " + city.name + "?",
                                                        false,
                                                        null,
                                                        NotificationType.INFO,
                                                        true
                                                        )
                                                    );
                                                askNotif.OnYes += delegate ()
                                                {
                                                    state = State.LOCALIZE;
                                                };

                                                askNotif.OnNo += delegate ()
                                                {   
                                                    ShowNotification(new NotificationOptions(
                                                        "Please change your Smartsuit Pro's location from the advanced settings",
                                                        ttl: 4,
                                                        loading: false,
                                                        type: NotificationType.INFO
                                                        )
                                                    );
                                                };
                                            }
                                        }
                                        else
                                        {// There is nothing to localize
                                            if (askNotif)
                                            {
                                                askNotif.Cancel(false);
                                            }
                                        }
                                    }
                                    else
                                    {// suit is off
                                        if (askNotif)
                                        {
                                            askNotif.Cancel(false);
                                        }
                                    }
                                }
                            }
                            break;
                        case State.LOCALIZE:
                            if (city == null)
                            {
                                state = State.INIT;
                            }
                            else
                            if (actor.GotGeoInfo && actor.actorAlive && actor.FPS > 0 && (actor.geoInfo.latitude != city.latitude || actor.geoInfo.longitude != city.longitude))
                            {
                                state = State.WAITING;
                                SmartsuitGeoInfo geoInfo;
                                _localSettingsEvent.Raise(new LocalSettings()
                                {
                                    hubId = actor.HubID,
                                    country = city.country,
                                    city = city.name
                                });
                                geoInfo = Sources.mags.GetGeoInfo(city.latitude, city.longitude);
                                actor.ApplyGeoInfo(geoInfo,
                                    onResponse: delegate (SmartsuitGeoInfo info)
                                    {
                                        state = State.ASKING;
                                        if (info.latitude == geoInfo.latitude && info.longitude == geoInfo.longitude && geoInfo.earthMagFieldX == info.earthMagFieldX && geoInfo.earthMagFieldZ == info.earthMagFieldZ && geoInfo.gravity == info.gravity)
                                        {
                                            resultNotif = NotificationManager.I.ShowNotification(new NotificationOptions(
                                                "Your location is now set to " + city.name + " on Smartsuit " + actor.HubID,
                                                ttl: 2,
                                                loading: false,
                                                type: NotificationType.INFO
                                                )
                                            );
                                        }
                                        else
                                        {
                                            resultNotif = NotificationManager.I.ShowNotification(new NotificationOptions(
                                                "Failed to apply your location to Smartsuit " + actor.HubID,
                                                ttl: 2,
                                                loading: false,
                                                type: NotificationType.ERROR
                                                )
                                            );
                                        }
                                    },
                                    onFail: delegate ()
                                    {
                                        state = State.LOCALIZE;
                                        resultNotif = NotificationManager.I.ShowNotification(new NotificationOptions(
                                            "Failed to apply your location to Smartsuit " + actor.HubID,
                                            ttl: 2,
                                            loading: false,
                                            type: NotificationType.ERROR
                                            )
                                        );
                                    }
                                );
                            }
                            break;
                    }
                }

                protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
                {
                    switch (setting)
                    {
                        case SolutionSettingsManager.Setting.studio_country:
                            city = Sources.cities.Data[0];
                            if (askNotif)
                            {
                                askNotif.Cancel(false);
                            }
                            break;
                        case SolutionSettingsManager.Setting.studio_city:
                            var i = Sources.cities.GetIndex(value.ToString());
                            city = Sources.cities.Data[i];
                            if (askNotif)
                            {
                                askNotif.Cancel(false);
                            }
                            break;
                    }
                }
            }


            public class SmartSuitPositionViz : SmartsuitLinked<SmartsuitStudioActor>
            {

                public meshGroup marker;
                Vector3[] offsets = new Vector3[19];
                public KeyCode offsetKey = KeyCode.H;

                private void Update()
                {
                    if (marker.Ready && currentState.name != "")
                    {
                        var h = Quaternion.Euler(0, actor.Heading, 0);
                        if (offsets.Length != currentState.Size) offsets = new Vector3[currentState.Size];
                        for (int i = 0; i < currentState.Size; ++i)
                        {
                            var pos = currentState.sensors[i].UnityPosition;
                            if (UnityEngine.Input.GetKeyDown(offsetKey))
                            {
                                var rel = Vector3.zero;
                                offsets[i] = pos - rel;
                                Debug.Log(actor.name + rel);
                            }
                            var rot = currentState.sensors[i].UnityQuaternion;
                            Graphics.DrawMesh(marker.mesh, (h * pos - offsets[i]), rot, marker.material, layer: 0);
                        }
                    }
                }
            }
        }
    }
}
