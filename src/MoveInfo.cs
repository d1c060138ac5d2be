/*
 * Packs one step's movement into bytes and back. Serialize writes twelve floats and then two
 * bools, and Unserialize reads them in exactly that order. Any field added to one side must be
 * written and read at the same place on the other.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// The control information of one fixed step, sent to the other players.
/// </summary>
public class MoveInfo
{
    public Vector3 Acceleration;
    public Vector3 Location;
    public Quaternion Rotation = Quaternion.identity;
    public bool IsMonster;
    public bool IsDragged;
    public float Timestamp;
    public float Deltatime;

    public byte[] Serialize()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        foreach (float f in new float[] { Acceleration.x, Acceleration.y, Acceleration.z, Location.x, Location.y, Location.z,
            Rotation.x, Rotation.y, Rotation.z, Rotation.w, Timestamp, Deltatime })
        {
            writer.Write(f);
        }
        writer.Write(IsMonster);
        writer.Write(IsDragged);
        // Always 50 bytes: twelve 4-byte floats and two 1-byte bools.
        return stream.ToArray();
    }

    public static MoveInfo Unserialize(byte[] data)
    {
        // Data shorter than 50 bytes makes a read throw EndOfStreamException, and any bytes past
        // the 50th are ignored.
        BinaryReader reader = new BinaryReader(new MemoryStream(data));
        MoveInfo info = new MoveInfo();
        info.Acceleration = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        info.Location = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        info.Rotation = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        info.Timestamp = reader.ReadSingle();
        info.Deltatime = reader.ReadSingle();
        info.IsMonster = reader.ReadBoolean();
        info.IsDragged = reader.ReadBoolean();
        return info;
    }
}
