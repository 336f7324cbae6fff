using System.ComponentModel;
using UnityEngine;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_AudioClip : ES2Type
{
    public ES2_AudioClip() : base(typeof(AudioClip))
    {
        key = 25; // The key is just a unique number that identifies your custom type
    }

    public override void Write(object data, ES2Writer writer)
    {
        AudioClip audioClip = (AudioClip)data;
        // The count must equal the number of fields written below, five, because Read uses it to
        // know how many to read back.
        writer.writer.Write((byte)5); // You need to write down how many settings do you want to save so you can retrieve them later
        // Samples are interleaved across channels, e.g. 1000 samples of stereo need 2000 floats.
        float[] dataArray = new float[audioClip.samples * audioClip.channels];
        audioClip.GetData(dataArray, 0);
        writer.writer.Write(audioClip.name);
        writer.writer.Write(audioClip.samples);
        writer.writer.Write(audioClip.channels);
        writer.writer.Write(audioClip.frequency);
        writer.Write(dataArray);
    }

    public override object Read(ES2Reader reader)
    {
        AudioClip audioClip = null;
        string name = string.Empty;
        int samples = 0;
        int channels = 0;
        int frequency = 0;
        int settingsCount = reader.reader.ReadByte();
        // Fields must be read in the order written, since case 4 builds the clip from the four
        // values before it. With fewer than five fields, null is returned.
        for (int i = 0; i < settingsCount; i++) // Here is where you retrieve your settings
        {
            switch(i)
            {
                case 0:
                    name = reader.reader.ReadString();
                    break;
                case 1:
                    samples = reader.reader.ReadInt32();
                    break;
                case 2:
                    channels = reader.reader.ReadInt32();
                    break;
                case 3:
                    frequency = reader.reader.ReadInt32();
                    break;
                case 4:
                    // The last argument false creates a non-streamed clip, so SetData can fill it
                    // at once.
                    audioClip = AudioClip.Create(name, samples, channels, frequency, false);
                    audioClip.SetData(reader.ReadArray<float>(new ES2_float()), 0);
                    break;
                default:
                    return audioClip;
            }
        }
        return audioClip;
    }
}
