/*
 * Provides an in-game debug window for recording microphone takes for sound-effect entries and
 * replaying them from disk. The window lists each sound-effect entry that has a voice set for the
 * local player's school type, and picking one sets the file name. Begin and End record from the
 * default microphone into a file under a Voice folder, and Play reads that file back into a new
 * clip. Start adds the AudioSource that all three buttons share.
 */
using System.IO;using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
public class RecordVoiceConsole : MonoBehaviour
{
    private bool m_bRecording = false;

    private Rect m_kRect = new Rect( Screen.width * 0.45f, 10, Screen.width / 4, Screen.height * 0.9f);
    private Vector2 m_kScrollPlace = Vector2.zero;

    private string m_sSchoolType = string.Empty;
    private string m_sVoiceName = string.Empty;
    private string m_sVoiceCName = string.Empty;

    void Start()
    {
        if( null != GameClient.Instance.SelfPlayer )
        {
            DynamicAttribute kDynamicAttribute = GameClient.Instance.SelfPlayer.Data.GetAttribute("schooltype");
            // When the attribute is missing, Start returns before adding the AudioSource that the
            // buttons use.
            if( null == kDynamicAttribute )
            {
                return;
            }
            m_sSchoolType = kDynamicAttribute.AttributeValue.AsString();
        }
        this.gameObject.AddComponent<AudioSource>();		
    }

    void Update()
    {

    }

    void OnGUI()
    {
        // The returned rect is stored back, so a drag through DragWindow persists from frame to
        // frame.
        m_kRect = GUI.Window(9, m_kRect, this.RefreshWindow, "录制音效测试");
    }

    private void RefreshWindow(int nWindowID)
    {
        m_kScrollPlace = GUILayout.BeginScrollView(m_kScrollPlace);

        GUILayoutOption kOption = GUILayout.MinHeight(60);
        SoundEffectTable kSoundEffectTable = Singleton<DataTableMgr>.Instance.GetDataTable<SoundEffectTable>(DataTableName.SOUND_EFFECT_TABLE);

        foreach ( KeyValuePair<string, Dictionary<string, VoiceSet>> KV in kSoundEffectTable.m_kCategorySoundEffectTable)
        {

            foreach ( KeyValuePair<string, VoiceSet> Item in KV.Value )
            {
                // Only entries whose inner key equals the school type get a button; pressing it
                // sets the name used for the file and the label.
                if( m_sSchoolType == Item.Key )
                {
                    if (GUILayout.Button(KV.Key, kOption))
                    {
                        m_sVoiceName = KV.Key;
                        m_sVoiceCName = Item.Value.m_sCName;
                    }				
                }
            }				        				
        }
        GUILayout.EndScrollView();

        if ( false == m_bRecording )
        {
            if ( GUILayout.Button( "Begin", kOption ) )
            {
                m_bRecording = true;
                AudioSource kAudioSource = this.GetComponent<AudioSource>();
                // Records from the default device into a looping 10 second clip at 44100 Hz, so a
                // take longer than 10 seconds overwrites its start.
                kAudioSource.clip = Microphone.Start(null, true, 10, 44100);
            }
        }
        else
        {
            if ( GUILayout.Button("End", kOption) )
            {
                m_bRecording = false;
                Microphone.End(null);

                AudioSource kAudioSource = this.GetComponent<AudioSource>();

                // The buffer holds the interleaved samples of every channel.
                float[] fData = new float[kAudioSource.clip.samples * kAudioSource.clip.channels ];		
                kAudioSource.clip.GetData(fData, 0);	

                // Finds the last nonzero sample so the trailing silence of the 10 second buffer is
                // cut. For {0.1, 0.2, 0, 0}, n ends at 1 and two values are kept; an all-zero
                // buffer leaves n at -1 and gives an empty array.
                int n = fData.Length - 1;		
                for ( n = fData.Length - 1; n >= 0; n-- )
                {
                    float f = fData[n];
                    if( f != 0 )
                    {
                        break;
                    }
                }

                float [] kNewData = new float[ n + 1];
                for ( int i = 0; i <= n; ++i )
                {
                    kNewData[i] = fData[i];
                }

                string sBasePath = string.Empty;
                if (Application.platform == RuntimePlatform.Android)
                {
                    sBasePath = Application.persistentDataPath;
                }
                else if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    sBasePath = Application.dataPath;
                }
                else if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    sBasePath = Application.dataPath;
                }

                string sDirPath = string.Format("{0}/Voice", sBasePath);	
                if ( !Directory.Exists(sDirPath) )
                {
                    Directory.CreateDirectory(sDirPath);
                }

                string sFilePath = string.Format("{0}/Voice/{1}.WaveFile", sBasePath, m_sVoiceName);



                // File layout: channel count, frequency and value count as 4-byte ints, then each
                // value as a 4-byte float, in BitConverter's machine byte order; FileMode.Create
                // replaces an earlier take with the same name.
                FileStream kFile = new FileStream(sFilePath, FileMode.Create);

                int nOffset = 0;

                // GetBytes on an int yields 4 bytes, which the fixed 4-byte reads in Play rely on.
                byte[] kChannelData = System.BitConverter.GetBytes(kAudioSource.clip.channels );
                kFile.Write(kChannelData, nOffset, kChannelData.Length);
                nOffset += kChannelData.Length;

                kFile.Write(System.BitConverter.GetBytes(kAudioSource.clip.frequency ), 0, 4);
                nOffset += 4;		

                int nLength = kNewData.Length;
                kFile.Write(System.BitConverter.GetBytes(nLength), 0, 4);
                nOffset += 4;

                foreach ( float f in kNewData )
                {								
                    kFile.Write(System.BitConverter.GetBytes(f), 0, 4);
                    nOffset += 4;					
                }        

                kFile.Close();
                kFile.Dispose();
            }			
        }

        if (GUILayout.Button("Play", kOption))
        {			
            string sBasePath = string.Empty;
            if (Application.platform == RuntimePlatform.Android)
            {
                sBasePath = Application.persistentDataPath;
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                sBasePath = Application.dataPath;
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                sBasePath = Application.dataPath;
            }

            string sFilePath = string.Format("{0}/Voice/{1}.WaveFile", sBasePath, m_sVoiceName);
            if (File.Exists(sFilePath))
            {
                // Reads the fields back in the order End wrote them; the stored count sets both
                // the array size and the clip length.
                FileStream kFile = new FileStream(sFilePath, FileMode.Open);

                byte[] bt = new byte[4];
                int nOffset = 0;
                kFile.Read(bt, 0, 4);
                nOffset += 4;
                int nChannel = System.BitConverter.ToInt32(bt, 0);
                kFile.Read(bt, 0, 4);
                nOffset += 4;
                int nFrequency = System.BitConverter.ToInt32(bt, 0);
                kFile.Read(bt, 0, 4);
                nOffset += 4;
                int nSample = System.BitConverter.ToInt32(bt, 0);
                float[] fData = new float[nSample];

                for (int i = 0; i < nSample; ++i)
                {
                    kFile.Read(bt, 0, 4);
                    nOffset += 4;
                    float f = System.BitConverter.ToSingle(bt, 0);
                    fData[i] = f;
                }


                AudioSource kAudioSource = this.GetComponent<AudioSource>();
                // The clip is created without streaming and then filled from the read values
                // before playing.
                kAudioSource.clip = AudioClip.Create("Wave", nSample, nChannel, nFrequency, false, false);
                kAudioSource.clip.SetData(fData, 0);

                kFile.Close();
                kFile.Dispose();

                kAudioSource.Play();
            }
        }

        GUILayout.Label(string.Format("Voice:{0}", m_sVoiceName), kOption);

        GUI.DragWindow();
    }
}
}
