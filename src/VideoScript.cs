/*
 * Plays one streamed video inside a UI panel fed by PlayFabScript. Init sets the texts and action
 * link and starts InitCoroutine, which prepares the player from the URL and switches once to the
 * alternate URL after a timeout. When preparation ends, it reports readiness by lowering
 * PlayFabScript.Instance.m_videoDownloadsToWait. StartPlaying waits for that readiness before
 * playing, and Update restarts playback whenever an initialized player stops, so the video repeats
 * without looping being set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoScript : MonoBehaviour
{
    bool m_isPlaying;
    /// <summary>
    /// Seconds to wait for preparation before the alternate URL; reloaded from the global setting
    /// on each Init and counted down per frame.
    /// </summary>
    public float m_alterLinkTimeout;
    public VideoPlayer m_videoPlayer;
    public AudioSource m_audioSource;
    public RawImage m_image;

    public Button m_button;
    public Text m_titleText;
    public Text m_descriptionText;
    public string m_action;
    public string m_url;
    public string m_alterUrl;
    bool m_isMute;
    bool m_isInitiated;
    /// <summary>
    /// Prevents a second restart from starting while one is still running.
    /// </summary>
    bool m_rerunning;
    private void Awake()
    {
        m_alterLinkTimeout = PlayFabScript.Instance.m_globalAlterLinkTimeout;
        m_rerunning = false;
        m_isMute = true;
        m_isInitiated = false;
        // The button opens m_action through Application.OpenURL.
        m_button.onClick.AddListener(OpenActionLink);
    }
    public void OpenActionLink()
    {
        Application.OpenURL(m_action);
    }
    /// <summary>
    /// Toggles the panel's children, not the panel itself, so this component's Update and
    /// coroutines keep running while hidden.
    /// </summary>
    public void SetEnable(bool _active)
    {
        for(int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(_active);
        }
    }
    public void Init(bool _isUrlStream, string _url, string _action, string _title, string _description, string _alterUrl, bool _mute)
    {
        m_alterLinkTimeout = PlayFabScript.Instance.m_globalAlterLinkTimeout;
        // Cleared so Update and StartPlaying wait until the new preparation finishes.
        m_isInitiated = false;
        m_titleText.text = _title;
        m_descriptionText.text = _description;
        m_action = _action;
        m_alterUrl = _alterUrl;
        gameObject.SetActive(true);
        StartCoroutine(InitCoroutine(_isUrlStream, _url, _mute));
    }
    IEnumerator InitCoroutine(bool _isUrlStream, string _url, bool _mute)
    {
        m_isMute = _mute;
        m_url = _url;
        // Looping is off; the restart in Update plays the video again after it stops.
        m_videoPlayer.isLooping = false;
        m_videoPlayer.playOnAwake = false;
        m_audioSource.playOnAwake = false;
        m_audioSource.Pause();
        // Audio goes through track 0 to m_audioSource only when not muted.
        if (!m_isMute)
        {
            m_videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            m_videoPlayer.EnableAudioTrack(0, true);
            m_videoPlayer.SetTargetAudioSource(0, m_audioSource);
        }
        else
        {
            m_videoPlayer.audioOutputMode = VideoAudioOutputMode.None;
        }
        if (_isUrlStream)
        {
            m_videoPlayer.source = VideoSource.Url;
            m_videoPlayer.url = m_url;
            Debug.Log("Video is preparing");
            m_videoPlayer.Prepare();
            Debug.Log("Prep");
            bool isAlterLinkUsed = false;
            while (!m_videoPlayer.isPrepared)
            {
                Debug.Log("While");
                yield return new WaitForEndOfFrame();
                // Counts down until the timeout reaches -1 or below, then switches to the
                // alternate URL once; e.g. a timeout of 5 switches after about 6 seconds. Without
                // an alternate URL it keeps waiting on the main one.
                if (m_alterLinkTimeout > -1f)
                {
                    m_alterLinkTimeout -= Time.deltaTime;
                }
                else if(m_alterLinkTimeout < 0f&&!isAlterLinkUsed)
                {
                    isAlterLinkUsed = true;
                    m_videoPlayer.source = VideoSource.Url;
                    if (!string.IsNullOrEmpty(m_alterUrl))
                    {
                        m_videoPlayer.source = VideoSource.Url;
                        m_videoPlayer.url = m_alterUrl;
                        Debug.Log("Alter link video is preparing");
                        m_videoPlayer.Prepare();
                        Debug.Log("Prep alter link");
                    }
                }
            }
            Debug.Log("Odd");
        }
        else
        {
            m_videoPlayer.source = VideoSource.VideoClip;
        }
        // The player's render texture is shown through the RawImage once preparation ends.
        m_image.texture = m_videoPlayer.texture;
        m_videoPlayer.targetCamera = Camera.main;
        m_isInitiated = true;
        // Tells PlayFabScript this video is ready, ending its wait once all videos have done so.
        PlayFabScript.Instance.m_videoDownloadsToWait--;
        Debug.Log("Video is loaded");

    }
    public void StartPlaying()
    {
        StartCoroutine(StartPlayingCoroutine());
    }
    IEnumerator StartPlayingCoroutine()
    {
        // A clip source is prepared here because InitCoroutine prepares only URL sources.
        if(m_videoPlayer.source == VideoSource.VideoClip)
        {
            Debug.Log("Video is preparing");
            m_videoPlayer.Prepare();
            while (!m_videoPlayer.isPrepared)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        Debug.Log("Trying to start video");
        // Waits for both a prepared player and a finished InitCoroutine.
        while (!m_videoPlayer.isPrepared||!m_isInitiated)
        {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("Video just started");
        m_videoPlayer.Play();
        if (!m_isMute)
        {
            m_audioSource.Play();
        }
        m_image.enabled = true;
    }
    private void Update()
    {
        // Any initialized player that is not playing, including one that reached its end, is
        // restarted; m_rerunning allows only one restart at a time.
        if (!m_videoPlayer.isPlaying && !m_rerunning && m_isInitiated)
        {
            m_rerunning = true;
            StartCoroutine(RerunCoroutine());
        }
    }
    IEnumerator RerunCoroutine()
    {
        Debug.Log("PR:" + m_videoPlayer.isPrepared + ",A&E:" + m_videoPlayer.isActiveAndEnabled + ",PL:" + m_videoPlayer.isPlaying + m_videoPlayer.time);
        // Stores the speed, sets it to zero for one frame with the image cleared, then restores
        // both before calling Play.
        float speed = m_videoPlayer.playbackSpeed;
        m_videoPlayer.playbackSpeed = 0.0f;
        m_image.texture = null;
        yield return new WaitForEndOfFrame();
        m_videoPlayer.playbackSpeed = speed;
        m_image.texture = m_videoPlayer.texture;
        yield return new WaitForEndOfFrame();
        m_videoPlayer.Play();
        if (!m_isMute)
        {
            m_audioSource.Play();
        }
        m_rerunning = false;
    }
}
