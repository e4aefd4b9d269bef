/*
 * Keeps world.data.players current each tick and, in multiplayer, carries game state over TCP on
 * one shared port. Each tick, every manager first writes the local player. The host then accepts
 * new clients, reads their fixed-size packets into player slots and the action list, and sends
 * each client a length-prefixed world snapshot. A client queues its actions in an outbox, sends
 * one packet per tick and loads only the newest snapshot it has received. A side that loses a
 * connection logs it and carries on, and a client that loses the host falls back to writing only
 * its own player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

// Moves players and actions between games: alone, as the host (Server) or joined to one (Client).
public abstract class NetworkManager : IDisposable
{
    /// <summary>
    /// The host listens and clients connect on this same port; the environment variable in Client
    /// changes only the address.
    /// </summary>
    public const int port = 7777;

    public abstract void update(World world, InputActionManager inputActionManager);

    public virtual void Dispose()
    {
    }

    protected static PlayerData localPlayer()
    {
        // Reads the live first-person controller, so SystemHolder.instance.playerObject must be
        // set before any update runs.
        FirstPersonController player = SystemHolder.instance.playerObject;
        return new PlayerData { id = SystemHolder.instance.playerId, position = player.transform.position, rotation = player.viewAngles };
    }

    // Puts a player into its slot of world.data.players, or the first free one.
    public static void writePlayer(World world, PlayerData player)
    {
        // The first loop looks for the player's own id, so a returning player keeps its slot; only
        // if that fails does the second loop take the first slot whose id is default. Both loops
        // stop once slot is set. Example: id 5 already in slot 3 lands in slot 3, and a new id
        // with slots 0 and 1 taken lands in slot 2. If all 32 slots hold other ids, the player is
        // dropped.
        int slot = -1;
        for (int i = 0; i < 32 && slot == -1; i++)
        {
            slot = world.data.players.get(i).id == player.id ? i : -1;
        }
        for (int i = 0; i < 32 && slot == -1; i++)
        {
            slot = world.data.players.get(i).id == default ? i : -1;
        }
        if (slot != -1)
        {
            world.data.players.set(slot, player);
        }
    }

    protected static void send(NetworkStream stream, byte[] bytes)
    {
        // Each message is a 4-byte length from BitConverter, in this machine's byte order,
        // followed by the bytes; Client reads the same prefix with BitConverter.ToInt32.
        stream.Write(BitConverter.GetBytes(bytes.Length));
        stream.Write(bytes);
    }
}

public class SingleplayerNetworkManager : NetworkManager
{
    public override void update(World world, InputActionManager inputActionManager)
    {
        // With no peers, the only thing to sync is the local player into its slot.
        writePlayer(world, localPlayer());
    }
}

public class Server : NetworkManager
{
    TcpListener listener = new TcpListener(IPAddress.Any, port);
    List<TcpClient> clients = new List<TcpClient>();

    public Server()
    {
        listener.Start();
        Debug.Log("Hosting on port " + port);
    }

    public override unsafe void update(World world, InputActionManager inputActionManager)
    {
        writePlayer(world, localPlayer());
        // Pending is checked first, so accepting never blocks the tick.
        while (listener.Pending())
        {
            clients.Add(listener.AcceptTcpClient());
            Debug.Log("A client joined");
        }
        // The world is saved once, before any client packets are read, so every client gets the
        // same snapshot and anything read below shows up in the next tick's snapshot.
        byte[] worldBytes = world.save();
        // Iterates a copy because a failing client is removed from the list inside the loop.
        foreach (TcpClient client in clients.ToArray())
        {
            try
            {
                NetworkStream stream = client.GetStream();
                // Client packets have no length prefix: each is exactly one raw
                // ClientToServerPacket, and only whole packets already buffered are read, so a
                // partial one waits for a later tick.
                byte[] buffer = new byte[sizeof(ClientToServerPacket)];
                while (client.Available >= buffer.Length)
                {
                    stream.ReadExactly(buffer);
                    // The struct is rebuilt from raw bytes, so client and host need the same
                    // struct layout; unpack bounds the action bytes itself.
                    ClientToServerPacket packet = System.Runtime.InteropServices.MemoryMarshal.Read<ClientToServerPacket>(buffer);
                    writePlayer(world, packet.player);
                    inputActionManager.inputActions.AddRange(packet.unpack());
                }
                // Readable with nothing to read means the peer closed; throwing here sends it
                // through the same cleanup as a failed read or write.
                if (client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0)
                {
                    throw new IOException("closed");
                }
                send(stream, worldBytes);
            }
            catch (Exception)
            {
                // Any exception drops only this client, and the rest are still served this tick.
                Debug.Log("A client left");
                client.Close();
                clients.Remove(client);
            }
        }
    }

    public override void Dispose()
    {
        foreach (TcpClient client in clients)
        {
            client.Close();
        }
        listener.Stop();
    }
}

public class Client : NetworkManager
{
    /// <summary>
    /// When this environment variable is set, its value replaces the address passed in.
    /// </summary>
    public const string addressVariable = "PIPEGAME_JOIN_ADDRESS";
    TcpClient client = new TcpClient();
    /// <summary>
    /// Actions wait here until a packet has room for them, so ones that don't fit go out in later
    /// ticks, in the same order.
    /// </summary>
    Queue<byte[]> outbox = new Queue<byte[]>();

    public Client(string ip)
    {
        string address = Environment.GetEnvironmentVariable(addressVariable) ?? ip;
        try
        {
            // Waits at most 3000 ms for the connection.
            if (!client.ConnectAsync(address, port).Wait(3000))
            {
                throw new TimeoutException();
            }
            Debug.Log("Joined " + address);
        }
        catch (Exception)
        {
            Debug.Log("Could not join " + address + ", playing alone");
            client.Close();
            // A null client is the signal for update and Dispose to act as singleplayer.
            client = null;
        }
    }

    public override unsafe void update(World world, InputActionManager inputActionManager)
    {
        writePlayer(world, localPlayer());
        if (client == null)
        {
            return;
        }
        // Actions are moved out of the shared list, so they leave only through the outbox.
        foreach (byte[] action in inputActionManager.inputActions)
        {
            outbox.Enqueue(action);
        }
        inputActionManager.inputActions.Clear();
        try
        {
            NetworkStream stream = client.GetStream();
            ClientToServerPacket packet = new ClientToServerPacket { player = localPlayer() };
            packet.pack(outbox);
            // Writes the struct's raw bytes with no prefix, matching the fixed-size reads on the
            // host.
            stream.Write(new ReadOnlySpan<byte>(&packet, sizeof(ClientToServerPacket)));

            // Reads every snapshot already buffered but keeps only the last; ReadExactly waits
            // until that whole snapshot has arrived.
            byte[] latest = null;
            while (client.Available >= 4)
            {
                byte[] length = new byte[4];
                stream.ReadExactly(length);
                latest = new byte[BitConverter.ToInt32(length)];
                stream.ReadExactly(latest);
            }
            // Closure is checked only when no snapshot came in this tick.
            if (latest != null)
            {
                world.load(latest);
            }
            else if (client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0)
            {
                throw new IOException("closed");
            }
        }
        catch (Exception)
        {
            Debug.Log("Lost the host, playing alone");
            // Setting the client to null makes later updates write only the local player.
            Dispose();
        }
    }

    public override void Dispose()
    {
        client?.Close();
        client = null;
    }
}

// What a client sends the host each tick: its player and as many of its actions as fit.
public unsafe struct ClientToServerPacket
{
    /// <summary>
    /// Each action takes a length byte plus its bytes: with actionBytes at 150, a 5-byte action
    /// fits exactly (150 + 1 + 5 = 156), but a 6-byte one waits.
    /// </summary>
    public const int actionCapacity = 156;
    public PlayerData player;
    public int actionBytes;
    public fixed byte actions[actionCapacity];

    // Moves actions (each a length byte then its bytes) into the packet until the next one doesn't fit.
    public void pack(Queue<byte[]> queue)
    {
        // Stops at the first action that doesn't fit rather than skipping it, so actions keep
        // their order.
        while (queue.Count > 0 && actionBytes + 1 + queue.Peek().Length <= actionCapacity)
        {
            byte[] action = queue.Dequeue();
            actions[actionBytes++] = (byte)action.Length;
            foreach (byte b in action)
            {
                actions[actionBytes++] = b;
            }
        }
    }

    public List<byte[]> unpack()
    {
        List<byte[]> list = new List<byte[]>();
        // actionBytes arrives from the network, so it is clamped to the buffer, and the loop stops
        // at any length byte that would run past the end. Example: actionBytes 7 with bytes
        // [2,a,b,3,c,d,e] gives [a,b] and [c,d,e].
        int end = Math.Min(actionBytes, actionCapacity);
        for (int i = 0; i < end && i + 1 + actions[i] <= end; i += 1 + actions[i])
        {
            byte[] action = new byte[actions[i]];
            for (int b = 0; b < action.Length; b++)
            {
                action[b] = actions[i + 1 + b];
            }
            list.Add(action);
        }
        return list;
    }
}
