using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UniRx;
using System;

/// <summary>
/// Feeds the microphone into a looping AudioSource and, each frame, derives RMS, dB and a dominant
/// frequency from its output.
/// </summary>
public class PitchTracker : MonoBehaviour
{
    public float rmsValue;
    public float dbValue;
    public ReactiveProperty<float> pitchValue;

    private float[] samples; //audio samples
    private float[] spectrum; //audio thresholding
    private int samplerate;

    public int qSamples = 1024;
    public int binSize = 1024;
    public float refValue = 0.1f; //RMS Values
    public float threshold = 0.01f;
    public Text display;
    private List<Peak> peaks = new List<Peak>();
    public AudioMixer masterMixer;
    public bool mute = true;

    public AudioSource source;

    void Awake()
    {
        pitchValue = new ReactiveProperty<float>(0);

        if (source == null)
            source = GetComponent<AudioSource>();
    }


    void Start()
    {

        samples = new float[qSamples];
        spectrum = new float[binSize];
        samplerate = AudioSettings.outputSampleRate;


        //https://docs.unity3d.com/ScriptReference/Microphone.Start.html
        source.clip = Microphone.Start(null, true, 10, samplerate); //Starts recording
        source.loop = true; //Set to true if the audio source should restart when the clip has played 
        // Blocks until the microphone has delivered samples, so Play does not start on an empty
        // clip. Without a microphone, or without the right to use it, nothing is recording and
        // the level goes on in silence.
        while (Microphone.IsRecording(null) && !(Microphone.GetPosition(null) > 0)) { } //wait until the recording has started.
        source.Play(); // Plays the clip


        // -80 dB on the exposed masterVolume parameter keeps the looped microphone from being
        // audible.
        masterMixer.SetFloat("masterVolume", -80);

    }

    void OnDestroy()
    {
        Microphone.End(null); //Stops recording
    }

    void Update()
    {

        AnalyzeSound();

        if (display != null)
        {
            display.text = "RMS: " + rmsValue.ToString("F2") + " (" + dbValue.ToString("F1") + " dB)\nPitch: " + pitchValue.Value.ToString("F0") + " Hz";
        }
    }

    void AnalyzeSound()
    {

        float[] data = new float[qSamples];
        source.GetOutputData(data, 0);



        int i = 0;
        float sum = 0;
        for (i = 0; i < qSamples; i++)
        {
            sum += data[i] * data[i];

        }

        rmsValue = Mathf.Sqrt(sum / qSamples); // Root Mean Square Value (RMS)

        // Example: RMS 0.01 against refValue 0.1 gives -20 dB. Silence gives Log10(0) = -infinity,
        // which the floor below turns into -160.
        dbValue = 20 * Mathf.Log10(rmsValue / refValue); // Decibel Value (~Zimmerlautstärke)

        if (dbValue < -160) dbValue = -160; //Noise Gate



        // get sound spectrum
        this.source.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris);

        float maxValue = 0;
        int maxIndex = 0;

        for (i = 0; i < binSize; i++)
        {

            // maxValue stays 0 in this loop, so every bin above threshold is recorded. The peaks
            // are kept sorted, so peaks[0] is the loudest bin above threshold.
            if (spectrum[i] > maxValue && spectrum[i] > threshold)
            {
                peaks.Add(new Peak(this.spectrum[i], i));

                if (peaks.Count > 1)
                {
                    peaks.Sort(new AmpComparer());

                }
            }
        }

        float freqN = 0;
        if (peaks.Count > 0)
        {
            maxValue = peaks[0].amplitude;
            maxIndex = peaks[0].index;
            freqN = maxIndex;

            //PEAKVALUES werten auche Harmonics ! -> iF geht von artikulation aus
            if (maxIndex > 0 && maxIndex < binSize - 1)
            {
                float dL = spectrum[maxIndex - 1] / spectrum[maxIndex];
                float dR = spectrum[maxIndex + 1] / spectrum[maxIndex];
                freqN += 0.5f * (dR * dR - dL * dL);
            }
        }
        // binSize bins span 0 to samplerate/2. At 48000 Hz and 1024 bins, bin 10 is about 234 Hz.
        // With no peak the result is 0 Hz.
        pitchValue.Value = freqN * (samplerate / 2f) / binSize; // convert index to frequency
        // Cleared so the next frame's peaks are not mixed with this frame's.
        peaks.Clear();

    }


}
