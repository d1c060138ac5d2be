/*
 * Lets one player be grabbed by another across the network. When another player's pickup hitbox
 * touches this player, the peer that owns this player is asked for permission. That peer refuses,
 * replying to the grabber, if this player can see the grabber, if the grabber is lit, or if any
 * human among this player's otherPlayers can see this player. Otherwise it sends yes to all other
 * peers and performs the grab itself, and each peer that receives the yes repeats the same grab.
 */
using System;
using UnityEngine;

using TNet;

public class Grabbable : GPComponent 
{
    public Grabbable() { }
    private Player attachedTo;
    
    // Use this for initialization
	void Start () 
    {
        attachedTo = GetComponent<Player>();
	}
	// Update is called once per frame
	void Update () 
    {
	
	}

    void OnTriggerEnter(Collider collider)
    {
        // Reacts only while this component is enabled and sits on a Player.
        if (!enabled || attachedTo == null)
        {
            return;
        }

        // Ignores this player's own hitbox, which is parented to this transform.
        if (collider.tag == "PickUpHitbox" && collider.transform.parent != transform)
        {
            Player p = collider.transform.parent.GetComponent<Player>();
            if (p == null || !p.CanDragHuman())
            {
                return;
            }

            // The request targets the peer that owns this player; objs[0] holds this player's id
            // and objs[1] the grabber's id.
            attachedTo.NetworkObject.Send((byte)GameCommand.GrabbableAskForGrabbingPermision, 
                attachedTo.NetworkID, attachedTo.NetworkID.id, p.NetworkID.id);
        }   
    }

    [RFC((byte)GameCommand.GrabbableAskForGrabbingPermision)]
    private void AskForGrabbingPermision(object[] objs)
    {
        TNPlayer askerTNPlayer = new TNPlayer((int)objs[0]);
        TNPlayer attachedTNPlayer = new TNPlayer((int)objs[1]);

        // Only the peer that owns the grabbed player decides; the request is dropped everywhere
        // else.
        if (askerTNPlayer != attachedTo.NetworkID)
        {
            return;
        }

        Player asker = attachedTo.city.FindPlayerByTNPlayer(askerTNPlayer);
        Player attached = attachedTo.city.FindPlayerByTNPlayer(attachedTNPlayer);

        if (attachedTo.IsObjectInFoV(attached.collider) || attached.IsInLight)
        {
            attachedTo.NetworkObject.Send((byte)GameCommand.GrabbableGrabAnswer, 
                attachedTNPlayer, attachedTNPlayer.id, attachedTo.NetworkID.id, false);
            return;
        }

        try
        {
            foreach (Player p in asker.otherPlayers)
            {
                if (p.IsHuman)
                {
                    if (p.IsObjectInFoV(asker.collider))
                    {
                        // A refusal goes only to the grabber and changes nothing there, since
                        // GrabAnswer acts only on true.
                        attachedTo.NetworkObject.Send((byte)GameCommand.GrabbableGrabAnswer, 
                            attachedTNPlayer, attachedTNPlayer.id, attachedTo.NetworkID.id, false);
                        return;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        // The yes goes to every other peer while this peer grabs directly below, so the grab runs
        // once on each peer.
        attachedTo.NetworkObject.Send((byte)GameCommand.GrabbableGrabAnswer, 
            Target.Others, attachedTNPlayer.id, attachedTo.NetworkID.id, true);

        try
        {
            attached.Grab(asker.gameObject);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    [RFC((byte)GameCommand.GrabbableGrabAnswer)]
    private void GrabAnswer(int askerID, int attachedID, bool answer)
    {
        TNPlayer asker = new TNPlayer(askerID);
        TNPlayer attached = new TNPlayer(attachedID);
        if (answer)
        {                
            Player pAsker = attachedTo.city.FindPlayerByTNPlayer(asker);
            Player pAttached = attachedTo.city.FindPlayerByTNPlayer(attached);

            // The ids arrive as grabber then grabbed, and the grabber grabs the grabbed player's
            // GameObject.
            pAsker.Grab(pAttached.gameObject);
        }
    }
}
