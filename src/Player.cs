/*
 * Turns one controller's input into actions for a team of up to two scene avatars, and for a SWAT
 * officer the player takes over once every avatar is dead. The constructor gathers the avatars
 * whose team color matches the player number and builds a ring-and-pointer mesh, the chevron, in
 * that color. It parents the chevron to the selected avatar, sets the HUD icons and registers
 * input handlers with the EventManager. Bumpers tween the chevron between avatars, triggers fire a
 * timed three-bullet burst, and the sticks move and turn the selected body relative to the camera.
 * Movement accumulates into one absolute target position, _movement, which is reset whenever
 * control passes to another body, and _IsChevronMoving blocks input while the chevron is in
 * flight. On a takeover the avatar handlers are removed, an officer is spawned, and SWAT handlers
 * are registered when the chevron reaches it; the officer's death starts another takeover.
 */
using XboxCtrlrInput;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using ZentetorTweener;

/// <summary>
/// Plain C# class, not a MonoBehaviour, so the coroutines it needs are started on other components
/// (the player manager or the SWAT officer), and UpdateCooldown has to be called from outside each
/// frame.
/// </summary>
public class Player {

    /// <summary>
    /// One-based: the constructor casts playerNumber - 1 to TeamColor, so 1 is YELLOW, 2 BLUE, 3
    /// GREEN and 4 RED; HUD tags and named event keys are also built from it.
    /// </summary>
    public int playerNumber;
    /// <summary>
    /// Scene avatars whose team color matches this player, trimmed to at most two; list order
    /// decides which HUD icon slot (GUIImages index) belongs to each.
    /// </summary>
    public List<PlayerAvatar> avatars;
    /// <summary>
    /// The avatar that carries the chevron and receives stick and trigger input; after construction
    /// it changes only when a swap tween finishes.
    /// </summary>
    public PlayerAvatar selectedAvatar;
    public Image[] GUIImages;
    /// <summary>
    /// Null until every avatar has died and _TakeOverSWAT spawns an officer for this player.
    /// </summary>
    public SWATAvatar controlledSWAT;

    /// <summary>
    /// True from the start of a chevron tween until it ends; movement, rotation, firing and new
    /// swaps all return early while it is set.
    /// </summary>
    public bool _IsChevronMoving;
    private PlayerManager _playerManager;
    private GameObject _chevron;
    /// <summary>
    /// Counts up from 0 after a shot toward timeBetweenFiring via UpdateCooldown; avatar firing
    /// requires it to equal that value exactly.
    /// </summary>
    private float _gunCooldown;
    /// <summary>
    /// Only y is used: it lifts every chevron vertex, so different players' chevrons sit at
    /// different heights.
    /// </summary>
    private Vector3 _chevronOffset;
    private EventManager _eventManager;
    private Color _playerColor;
    /// <summary>
    /// Absolute world position that MovePosition drives the controlled body to; stick input adds to
    /// it, so it is reset to the body's position whenever control passes to another body.
    /// </summary>
    private Vector3 _movement;
    private MoneyManager _moneyManager;
    private WaveManager2 _waveManager;
    
    /// <summary>
    /// Non-null while a takeover's chevron trip is pending; _TakeOverSWAT returns early while it is
    /// set, and arrival clears it.
    /// </summary>
    public IEnumerator _SWATChevronMoving;

    /// <summary>
    /// Cast from playerNumber - 1, so the declaration order here fixes which player gets which
    /// color and which avatars.
    /// </summary>
    public enum TeamColor {YELLOW, BLUE, GREEN, RED};

    public Player(int a_playerNumber)
    {
        playerNumber = a_playerNumber;
        avatars = new List<PlayerAvatar>();
        selectedAvatar = null;
        _IsChevronMoving = false;
        GUIImages = new Image[2];
        controlledSWAT = null;
        _SWATChevronMoving = null;
        _playerManager = Singleton<PlayerManager>.Instance;
        // Earlier players sit higher: with 4 players, player 1 gets y = 0.1 + 3 × 0.1 = 0.4 and
        // player 4 gets 0.1. Must be set before _CreateChevron, which reads it while building the
        // mesh.
        _chevronOffset = new Vector3(0.0f, 0.1f + (_playerManager.numberOfPlayers - playerNumber) * 0.1f, 0.0f);
        // _chevron is still null at this point, so _CreateChevron builds a new object here.
        _chevron = _CreateChevron();

        _eventManager = Singleton<EventManager>.Instance;

        // Requires an object tagged "Vault" carrying a MoneyManager; its player count is
        // decremented whenever an avatar is pulled out of collecting.
        _moneyManager = GameObject.FindGameObjectWithTag("Vault").GetComponent<MoneyManager>();
        _waveManager = Singleton<WaveManager2>.Instance;
        
        // Starts full, so the player can fire straight away.
        _gunCooldown = _playerManager.timeBetweenFiring;

        TeamColor teamColor = (TeamColor)(playerNumber - 1);

        // Every object tagged "Player" needs a PlayerAvatar, since the GetComponent result is read
        // without a check.
        GameObject[] playerAvatarObjects = GameObject.FindGameObjectsWithTag("Player");
        int counter = 1;
        foreach (GameObject playerAvatarObject in playerAvatarObjects)
        {
            PlayerAvatar playerAvatar = playerAvatarObject.GetComponent<PlayerAvatar>();
            if (playerAvatar.teamColor == teamColor)
            {
                avatars.Add(playerAvatar);
                playerAvatar.player = this;

                // Matching avatars are reparented under the player manager and renamed "Player #n
                // Avatar #k", with k counting from 1 in the order found.
                playerAvatar.transform.parent = _playerManager.transform;
                playerAvatar.transform.name = "Player #" + playerNumber + " Avatar #" + counter;
                counter++;
            }
        }
        // Must run before the material block below, which reads _playerColor.
        _SetupTeamColor(teamColor);

        // Ensure that there are only two avatars with the team color we want.
        if (avatars.Count > 2)
        {
            Debug.Log("Error: " + teamColor + " player has more than two avatars.");
            while(avatars.Count > 2)
            {
                // Removing at index 2 repeatedly keeps the first two avatars found and drops the
                // rest.
                avatars.RemoveAt(2);
            }
        }

        if (avatars.Count > 0)
        {
            // The chevron gets a material only when the player has avatars; bullet trails later
            // copy this material.
            Material material = new Material(Shader.Find("Sprites/Default"));
            material.color = _playerColor;
            _chevron.GetComponent<MeshRenderer>().sharedMaterial = material;
        }

        // The HUD images have to be looked up before the loop, which writes sprites into GUIImages
        // by avatar index.
        _AssignGUIImages();
        for (int i = 0; i < avatars.Count; i++)
        {
            // The first idle avatar becomes selected and shows the selected icon; collecting
            // avatars show the unselected icon; icons of other idle avatars and other states are
            // not touched.
            if (avatars[i].playerState == PlayerAvatar.PlayerState.IDLE && selectedAvatar == null)
            {
                selectedAvatar = avatars[i];
                // Seeds the accumulated target so the first stick input moves from where the
                // avatar stands.
                _movement = selectedAvatar.transform.position;

                if (selectedAvatar.IsMale)
                {
                    GUIImages[i].sprite = _playerManager.GUIMaleSelected;
                }
                else if (!selectedAvatar.IsMale)
                {
                    GUIImages[i].sprite = _playerManager.GUIFemaleSelected;
                }
            }
            else if (avatars[i].playerState == PlayerAvatar.PlayerState.COLLECTING)
            {
                if (avatars[i].IsMale)
                {
                    GUIImages[i].sprite = _playerManager.GUIMaleUnselected;
                }
                else if (!avatars[i].IsMale)
                {
                    GUIImages[i].sprite = _playerManager.GUIFemaleUnselected;
                }
            }
        }

        if (avatars.Count > 0)
        {
            // With no idle avatar, the first one is selected anyway so the chevron has a body to
            // sit on.
            if (selectedAvatar == null)
            {
                selectedAvatar = avatars[0];
            }

            Transform transformToSet = _chevron.transform;
            // While the chevron is unparented its localRotation is its world rotation; assigning
            // parent afterward keeps the world pose, so it ends up matching the avatar's rotation,
            // and then its position is snapped onto the avatar.
            transformToSet.localRotation = selectedAvatar.transform.rotation;
            transformToSet.parent = selectedAvatar.transform;
            transformToSet.position = selectedAvatar.transform.position;
        }

        // Handlers are registered only if the controller is plugged in at this moment.
        _AddControllerButtonEvents();
    }

    /// <summary>
    /// Called by either bumper and by ForceChevronSwap; the button argument is not read. Walk
    /// animations are stopped first, so even a refused swap halts them.
    /// </summary>
    private void _DoAvatarSwap(int playerNumber, XboxButton button)
    {
        // Force all animations to stop.
        selectedAvatar.GetComponent<Animator>().SetBool("Moving", false);
        if (controlledSWAT != null)
        {
            controlledSWAT.GetComponent<Animator>().SetBool("Moving", false);
        }

        // Don't allow the player to switch avatars if they don't have more than one.
        if (avatars.Count < 2)
        {
            return;
        }
        // Don't allow the user to switch chevron's while the chevron is moving.
        if (_IsChevronMoving)
        {
            return;
        }

        // Don't allow the user to continue moving when they can't see where they should be going.
        Rigidbody selectedAvatarRigidBody = selectedAvatar.GetComponent<Rigidbody>();
        // Zeroes the old avatar's motion so it does not keep sliding while input goes to the other
        // one.
        selectedAvatarRigidBody.velocity = Vector3.zero;
        selectedAvatarRigidBody.angularVelocity = Vector3.zero;

        // With two avatars this picks the one that is not selected.
        PlayerAvatar targetAvatar = avatars.FindAll(avatar => avatar != selectedAvatar)[0];

        // If the target avatar is dead do nothing.
        if (targetAvatar.playerState == PlayerAvatar.PlayerState.DEAD
            || targetAvatar.GetComponent<Animator>().GetBool("Dead 0"))
        {
            return;
        }

        Transform chevronTransform = _chevron.transform;
        // Unparented so the tween moves it in world space; it is reparented to the target only
        // when the move finishes.
        chevronTransform.parent = null;
        Job moveJob = Tweener.MoveTo(chevronTransform, targetAvatar.transform, _playerManager.chevronTimeToSwap, Ease.EXPO_IN_OUT);
        Job rotate = Tweener.RotateTo(chevronTransform, targetAvatar.transform.rotation, _playerManager.chevronTimeToSwap, Ease.EXPO_IN_OUT);
        // The rotation is started when the move starts so both run together over
        // chevronTimeToSwap; the moving flag is raised here.
        moveJob.HasStarted += delegate ()
        {
            _IsChevronMoving = true;
            rotate.Execute();
        };
        moveJob.HasFinished += delegate ()
        {
            // The outgoing avatar's icon becomes unselected only if it is neither dead nor
            // escaping; its HUD slot is found by its index in the avatars list.
            if (selectedAvatar.playerState != PlayerAvatar.PlayerState.DEAD && selectedAvatar.playerState != PlayerAvatar.PlayerState.ESCAPING)
            {
                for (int i = 0; i < selectedAvatar.player.avatars.Count; i++)
                {
                    if (selectedAvatar == selectedAvatar.player.avatars[i])
                    {
                        if (selectedAvatar.IsMale)
                        {
                            GUIImages[i].sprite = _playerManager.GUIMaleUnselected;
                        }
                        else if (!selectedAvatar.IsMale)
                        {
                            GUIImages[i].sprite = _playerManager.GUIFemaleUnselected;
                        }
                    }
                }
            }

            // From here the target is the selected avatar; its icon becomes selected and _movement
            // is resynced so stick input continues from the new body, not the old one.
            chevronTransform.parent = targetAvatar.transform;
            selectedAvatar = targetAvatar;
            if (selectedAvatar.playerState != PlayerAvatar.PlayerState.DEAD && selectedAvatar.playerState != PlayerAvatar.PlayerState.ESCAPING)
            {
                for (int i = 0; i < selectedAvatar.player.avatars.Count; i++)
                {
                    if (selectedAvatar == selectedAvatar.player.avatars[i])
                    {
                        if (selectedAvatar.IsMale)
                        {
                            GUIImages[i].sprite = _playerManager.GUIMaleSelected;
                        }
                        else if (!selectedAvatar.IsMale)
                        {
                            GUIImages[i].sprite = _playerManager.GUIFemaleSelected;
                        }
                    }
                }
            }

            _movement = selectedAvatar.transform.position;

            // Make sure the player can move again, now that the chevron has arrived at the target
            _IsChevronMoving = false;
        };
        moveJob.Execute();
    }

    /// <summary>
    /// MoveTowards lands exactly on the target, which lets the firing check test for equality.
    /// Example: timeBetweenFiring 0.5 with frames of 0.2 gives 0.2, 0.4, then 0.5, after which
    /// firing is allowed again.
    /// </summary>
    public void UpdateCooldown(float deltaTime)
    {
        if (_gunCooldown != _playerManager.timeBetweenFiring)
        {
            _gunCooldown = Mathf.MoveTowards(_gunCooldown, _playerManager.timeBetweenFiring, deltaTime);
        }
    }

    /// <summary>
    /// Registered on both triggers, and called with the new trigger value each time one changes. A
    /// dead or flagged-dead selected avatar triggers a chevron swap instead of a shot.
    /// </summary>
    public void _DoFireBullet(int playerNumber, XboxAxis axis, float newAnalogValue)
    {
        if (!XCI.IsPluggedIn(playerNumber))
        {
            return;
        }

        if (_IsChevronMoving)
        {
            return;
        }

        if ((selectedAvatar == null && controlledSWAT == null) ||
            selectedAvatar.playerState == PlayerAvatar.PlayerState.DEAD
            || selectedAvatar.GetComponent<Animator>().GetBool("Dead 0"))
        {
            ForceChevronSwap();
            return;
        }

        // Fires only when the cooldown is full and the trigger is past 0.8, then resets the
        // cooldown to 0.
        if (_gunCooldown == _playerManager.timeBetweenFiring && _IsChevronMoving == false
            && newAnalogValue > 0.8f)
        {
            selectedAvatar.GetComponent<Animator>().SetTrigger("Shooting");
            _gunCooldown = 0.0f;

            // A burst of three bullets spawned after waits of 0, delayBetweenFiring and twice
            // that. Each callback reads selectedAvatar when its timer ends, not when the burst
            // began.
            for (int i = 0; i < 3; i++)
            {
                Job timer = Tweener.Wait(selectedAvatar.transform, _playerManager.delayBetweenFiring * i);
                timer.HasFinished += delegate ()
                {
                    GameObject copyBullet = (GameObject)GameObject.Instantiate(_playerManager.bulletPrefab, selectedAvatar.bulletSpawnPoint.position, selectedAvatar.bulletSpawnPoint.rotation);
                    copyBullet.GetComponent<Bullet>().objectFiredFrom = selectedAvatar.gameObject;

                    TrailRenderer bulletTrail = copyBullet.transform.GetChild(0).GetComponent<TrailRenderer>();
                    // The trail gets a copy of the chevron's material so it shows the team color;
                    // the bullet body gets a new Standard-shader material in the same color.
                    bulletTrail.material = new Material(_chevron.GetComponent<MeshRenderer>().sharedMaterial);

                    MeshRenderer bulletMeshRender = copyBullet.GetComponent<MeshRenderer>();
                    Material newMaterial = new Material(Shader.Find("Standard"));
                    newMaterial.color = _playerColor;
                    bulletMeshRender.sharedMaterial = newMaterial;
                };
                timer.Execute();
            }

            // Firing cancels collecting: the avatar returns to IDLE, leaves kinematic mode and is
            // taken off the vault's player count. The movement and rotation handlers end with the
            // same block.
            if (selectedAvatar.playerState == PlayerAvatar.PlayerState.COLLECTING)
            {
                selectedAvatar.playerState = PlayerAvatar.PlayerState.IDLE;
                selectedAvatar.GetComponent<Animator>().SetBool("Collecting", false);
                _moneyManager.numberOfPlayers--;
                selectedAvatar.GetComponent<Rigidbody>().isKinematic = false;
            }
        }
    }

    /// <summary>
    /// Registered only once the chevron reaches a taken-over officer. Fires one bullet per pull,
    /// with no trail material set, when the cooldown has reached at least 1.0 and the trigger is
    /// past 0.8.
    /// </summary>
    private void _DoSWATFireBullet(int playerNumber, XboxAxis axis, float newAnalogValue)
    {
        if (!XCI.IsPluggedIn(playerNumber))
        {
            return;
        }

        if (_gunCooldown >= 1.0f && _IsChevronMoving == false
            && newAnalogValue > 0.8f)
        {
            _gunCooldown = 0.0f;
            GameObject copyBullet = (GameObject)GameObject.Instantiate(_playerManager.bulletPrefab, controlledSWAT.bulletSpawnPoint.position, controlledSWAT.bulletSpawnPoint.rotation);
            copyBullet.GetComponent<Bullet>().objectFiredFrom = controlledSWAT.gameObject;

            MeshRenderer bulletMeshRender = copyBullet.GetComponent<MeshRenderer>();
            Material newMaterial = new Material(Shader.Find("Standard"));
            newMaterial.color = _playerColor;
            bulletMeshRender.sharedMaterial = newMaterial;
        }
    }

    /// <summary>
    /// Builds an unparented object holding the chevron mesh with shadows off; its material is
    /// assigned later by the constructor.
    /// </summary>
    private GameObject _CreateChevron()
    {
        // Chevron has already been created, skip.
        if (_chevron != null)
        {
            return null;
        }

        GameObject newChevron = new GameObject();
        MeshRenderer meshRenderer = newChevron.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = newChevron.AddComponent<MeshFilter>();
        meshFilter.mesh = _CreateChevronMesh();

        meshRenderer.receiveShadows = false;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        newChevron.transform.name = "Chevron";
        return newChevron;
    }

    /// <summary>
    /// Builds a flat ring from an inner and an outer vertex circle, plus a four-vertex pointer in
    /// front of it at angle 0. For numberOfChevronTris = N it makes 2N + 4 vertices and 6N + 6
    /// triangle indices.
    /// </summary>
    private Mesh _CreateChevronMesh()
    {
        Mesh mesh = new Mesh();
        mesh.name = "ChevronMesh";

        int chevronPoints = _playerManager.numberOfChevronTris;
        Vector3[] vertices = new Vector3[(chevronPoints * 2) + 4];
        Vector2[] uvs = new Vector2[(chevronPoints * 2) + 4];
        int[] tris = new int[(chevronPoints * 6) + 6];

        // Dividing by N - 1 puts the last vertex at 360 degrees, on top of the first, so the ring
        // closes. Example: N = 5 gives steps of 90 degrees and vertices at 0, 90, 180, 270 and
        // 360.
        float angle = 360.0f / (chevronPoints - 1);

        // Create all the points for the inside of the chevron.
        for (int i = 0; i < chevronPoints; i++)
        {
            vertices[i] = Quaternion.AngleAxis(angle * i, Vector3.up) * Vector3.forward;
            vertices[i] = vertices[i] * _playerManager.chevronInsideRadius;
            vertices[i].y += _chevronOffset.y;

            // (x + 1) * 0.5 maps x from the range -1..1 into 0..1.
            float currentUVWidth = (vertices[i].x + 1) * 0.5f;
            float currentUVHeight = (vertices[i].x + 1) * 0.5f;

            uvs[i] = new Vector2(currentUVWidth, currentUVHeight);
        }

        // Create all the points for the outside of the chevron.
        for (int i = 0; i < chevronPoints; i++)
        {
            vertices[i + chevronPoints] = Quaternion.AngleAxis(angle * i, Vector3.up) * Vector3.forward;
            vertices[i + chevronPoints] = vertices[i + chevronPoints] * _playerManager.chevronOutsideRadius;
            vertices[i + chevronPoints].y += _chevronOffset.y;

            float currentUVWidth = (vertices[i + chevronPoints].x + 1) * 0.5f;
            float currentUVHeight = (vertices[i + chevronPoints].x + 1) * 0.5f;

            uvs[i + chevronPoints] = new Vector2(currentUVWidth, currentUVHeight);
        }

        float currentUVWidthOfVertex = 0.0f;
        float currentUVHeightOfVertex = 0.0f;

        // The last four vertices form the pointer: a base point chevronPointerDistanceAway beyond
        // the outer radius, a tip chevronPointerHeight further out, and two side points turned by
        // plus and minus chevronPointerWidth ring steps.
        int startPointerIndex = vertices.Length - 4;
        vertices[startPointerIndex] = Quaternion.AngleAxis(0, Vector3.up) * Vector3.forward;
        vertices[startPointerIndex] = vertices[startPointerIndex] * (_playerManager.chevronPointerDistanceAway + _playerManager.chevronOutsideRadius);
        vertices[startPointerIndex].y += _chevronOffset.y;

        currentUVWidthOfVertex = (vertices[startPointerIndex].x + 1) * 0.5f;
        currentUVHeightOfVertex = (vertices[startPointerIndex].x + 1) * 0.5f;
        uvs[startPointerIndex] = new Vector2(currentUVWidthOfVertex, currentUVHeightOfVertex);

        vertices[startPointerIndex + 1] = Quaternion.AngleAxis(0, Vector3.up) * Vector3.forward;
        vertices[startPointerIndex + 1] = vertices[startPointerIndex + 1] * (_playerManager.chevronPointerHeight + _playerManager.chevronOutsideRadius + _playerManager.chevronPointerDistanceAway);
        vertices[startPointerIndex + 1].y += _chevronOffset.y;

        currentUVWidthOfVertex = (vertices[startPointerIndex + 1].x + 1) * 0.5f;
        currentUVHeightOfVertex = (vertices[startPointerIndex + 1].x + 1) * 0.5f;
        uvs[startPointerIndex + 1] = new Vector2(currentUVWidthOfVertex, currentUVHeightOfVertex);

        // chevronPointerWidth is measured in ring steps: with a 90 degree step and a width of 0.5,
        // the side points sit 45 degrees either side of forward.
        vertices[startPointerIndex + 2] = Quaternion.AngleAxis(angle * _playerManager.chevronPointerWidth, Vector3.up) * Vector3.forward;
        vertices[startPointerIndex + 2] = vertices[startPointerIndex + 2] * (_playerManager.chevronPointerDistanceAway + _playerManager.chevronOutsideRadius);
        vertices[startPointerIndex + 2].y += _chevronOffset.y;

        currentUVWidthOfVertex = (vertices[startPointerIndex + 2].x + 1) * 0.5f;
        currentUVHeightOfVertex = (vertices[startPointerIndex + 2].x + 1) * 0.5f;
        uvs[startPointerIndex + 2] = new Vector2(currentUVWidthOfVertex, currentUVHeightOfVertex);

        vertices[startPointerIndex + 3] = Quaternion.AngleAxis(angle * -_playerManager.chevronPointerWidth, Vector3.up) * Vector3.forward;
        vertices[startPointerIndex + 3] = vertices[startPointerIndex + 3] * (_playerManager.chevronPointerDistanceAway + _playerManager.chevronOutsideRadius);
        vertices[startPointerIndex + 3].y += _chevronOffset.y;

        currentUVWidthOfVertex = (vertices[startPointerIndex + 3].x + 1) * 0.5f;
        currentUVHeightOfVertex = (vertices[startPointerIndex + 3].x + 1) * 0.5f;
        uvs[startPointerIndex + 3] = new Vector2(currentUVWidthOfVertex, currentUVHeightOfVertex);

        // Each step joins inner i, outer i, inner i + 1 and outer i + 1 into a quad of two
        // triangles, six indices per step.
        for (int i = 0; i < chevronPoints; i++)
        {
            int trisIndex = i * 6;
            tris[trisIndex] = i;
            tris[trisIndex + 1] = i + chevronPoints;
            tris[trisIndex + 2] = i + 1;
            tris[trisIndex + 3] = i + 1;
            tris[trisIndex + 4] = i + chevronPoints;
            tris[trisIndex + 5] = i + chevronPoints + 1;
        }

        // tris.Length - 12 equals 6N - 6, so these six indices replace those from the loop's last
        // step with a quad joining inner N - 1, inner 0, outer N - 1 and outer 0.
        int startTriIndex = tris.Length - 12;
        tris[startTriIndex] = chevronPoints - 1;
        tris[startTriIndex + 1] = 0;
        tris[startTriIndex + 2] = chevronPoints * 2 - 1;
        tris[startTriIndex + 3] = 0;
        tris[startTriIndex + 4] = chevronPoints;
        tris[startTriIndex + 5] = chevronPoints * 2 - 1;

        // The final two triangles fill the pointer: base, tip and one side point, then base, the
        // other side point and tip.
        startTriIndex = tris.Length - 6;
        tris[startTriIndex] = vertices.Length - 4;
        tris[startTriIndex + 1] = vertices.Length - 3;
        tris[startTriIndex + 2] = vertices.Length - 2;
        tris[startTriIndex + 3] = vertices.Length - 4;
        tris[startTriIndex + 4] = vertices.Length - 1;
        tris[startTriIndex + 5] = vertices.Length - 3;

        mesh.vertices = vertices;
        mesh.triangles = tris;
        mesh.uv = uvs;
        // Normals are recalculated only after vertices and triangles are set, since they are
        // derived from both.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        return mesh;
    }

    /// <summary>
    /// Reached through the "FORCE_IDLE_n" named event; it stops the walk animations only when the
    /// selected avatar is idle.
    /// </summary>
    private void _DoIdle()
    {
        if (selectedAvatar.playerState != PlayerAvatar.PlayerState.IDLE)
        {
            return;
        }

        selectedAvatar.GetComponent<Animator>().SetBool("Moving", false);
        if(controlledSWAT != null)
        {
            controlledSWAT.GetComponent<Animator>().SetBool("Moving", false);
        }
    }

    /// <summary>
    /// Both bumpers swap, both triggers fire, the left stick moves and the right stick turns; the
    /// two named events let other code force a swap or an idle by key.
    /// </summary>
    private void _AddControllerButtonEvents()
    {
        if (XCI.IsPluggedIn(playerNumber))
        {
            _eventManager.RegisterControllerButtonDownEvent(playerNumber, XboxButton.LeftBumper, _DoAvatarSwap);
            _eventManager.RegisterControllerButtonDownEvent(playerNumber, XboxButton.RightBumper, _DoAvatarSwap);
            _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftTrigger, _DoFireBullet);
            _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightTrigger, _DoFireBullet);
            _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftStickY, _DoJoystickMovement);
            _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftStickX, _DoJoystickMovement);
            _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightStickX, _DoJoystickRotation);
            _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightStickY, _DoJoystickRotation);
            _eventManager.RegisterNamedEvent("FORCE_SWAP_" + playerNumber, ForceChevronSwap);
            _eventManager.RegisterNamedEvent("FORCE_IDLE_" + playerNumber, _DoIdle);

        }
    }

    /// <summary>
    /// Removes the same avatar handlers and named events that _AddControllerButtonEvents registers.
    /// </summary>
    public void RemoveControllerButtonEvents()
    {
        _eventManager.UnregisterControllerButtonDownEvent(playerNumber, XboxButton.LeftBumper, _DoAvatarSwap);
        _eventManager.UnregisterControllerButtonDownEvent(playerNumber, XboxButton.RightBumper, _DoAvatarSwap);
        _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftTrigger, _DoFireBullet);
        _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightTrigger, _DoFireBullet);
        _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftStickX, _DoJoystickMovement);
        _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftStickY, _DoJoystickMovement);
        _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightStickX, _DoJoystickRotation);
        _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightStickY, _DoJoystickRotation);
        _eventManager.UnregisterNamedEvent("FORCE_SWAP_" + playerNumber, ForceChevronSwap);
        _eventManager.UnregisterNamedEvent("FORCE_IDLE_" + playerNumber, _DoIdle);
    }

    /// <summary>
    /// Each stick axis arrives as its own event, so one call moves along a single camera-relative
    /// axis.
    /// </summary>
    private void _DoJoystickMovement(int playerNumber, XboxAxis axis, float newAnalogValue)
    {
        if (!XCI.IsPluggedIn(playerNumber))
        {
            Debug.Log("No input device found for player #" + playerNumber);
            return;
        }
        if(selectedAvatar == null)
        {
            Debug.Log("No avatar selected for player #" + playerNumber);
            return;
        }

        if (_IsChevronMoving)
        {
            return;
        }

        if ((selectedAvatar == null && controlledSWAT == null) ||
            selectedAvatar.playerState == PlayerAvatar.PlayerState.DEAD
            || selectedAvatar.GetComponent<Animator>().GetBool("Dead 0"))
        {
            ForceChevronSwap();
            return;
        }

        selectedAvatar.GetComponent<Animator>().SetBool("Collecting", false);
        
        // Setting moving to true, is not important when not a stick.
        selectedAvatar.GetComponent<Animator>().SetBool("Moving", true);

        // Camera forward flattened onto the ground; right is that vector turned 90 degrees, so
        // forward (0, 0, 1) gives right (1, 0, 0).
        Vector3 forward = new Vector3(Camera.main.transform.forward.x, 0.0f, Camera.main.transform.forward.z).normalized;
        Vector3 right = new Vector3(forward.z, 0.0f, -forward.x).normalized;

        Rigidbody avatarRigidbody = selectedAvatar.GetComponent<Rigidbody>();

        Vector3 movement = Vector3.zero;

        if (axis == XboxAxis.LeftStickX)
        {
            movement = newAnalogValue * right;
        }
        else if (axis == XboxAxis.LeftStickY)
        {
            movement = newAnalogValue * forward;
        }

        // Scaled by speed and frame time, then added to the stored target. Example: speed 5,
        // deltaTime 0.02 and stick value 1 move the target 0.1 units.
        movement *= selectedAvatar.speed * Time.deltaTime;
        _movement += movement;

        // MovePosition goes to the absolute stored target, not by an offset from the current
        // position, so the body is pulled to wherever _movement points.
        avatarRigidbody.MovePosition(_movement);
        
        // Moving cancels collecting in the same way firing does.
        if (selectedAvatar.playerState == PlayerAvatar.PlayerState.COLLECTING)
        {
            selectedAvatar.playerState = PlayerAvatar.PlayerState.IDLE;
            selectedAvatar.GetComponent<Animator>().SetBool("Collecting", false);
            _moneyManager.numberOfPlayers--;
            selectedAvatar.GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    /// <summary>
    /// Same camera-relative step as _DoJoystickMovement, applied to the officer's Rigidbody; it
    /// does nothing while the officer's object is inactive.
    /// </summary>
    private void _DoSWATJoystickMovement(int playerNumber, XboxAxis axis, float newAnalogValue)
    {
        if (!XCI.IsPluggedIn(playerNumber))
        {
            Debug.Log("No input device found for player #" + playerNumber);
            return;
        }
        if (controlledSWAT == null)
        {
            Debug.Log("No avatar selected for player #" + playerNumber);
            return;
        }

        if (_IsChevronMoving)
        {
            return;
        }

        if(!controlledSWAT.gameObject.activeSelf)
        {
            return;
        }

        // Setting moving to true, is not important when not a stick.
        controlledSWAT.GetComponent<Animator>().SetBool("Moving", true);

        Vector3 forward = new Vector3(Camera.main.transform.forward.x, 0.0f, Camera.main.transform.forward.z).normalized;
        Vector3 right = new Vector3(forward.z, 0.0f, -forward.x).normalized;

        Rigidbody avatarRigidbody = controlledSWAT.GetComponent<Rigidbody>();

        Vector3 movement = Vector3.zero;

        if (axis == XboxAxis.LeftStickX)
        {
            movement = newAnalogValue * right;
        }
        else if (axis == XboxAxis.LeftStickY)
        {
            movement = newAnalogValue * forward;
        }

        movement *= selectedAvatar.speed * Time.deltaTime;
        _movement += movement;
        avatarRigidbody.MovePosition(_movement);
    }

    /// <summary>
    /// Turns the selected avatar toward the right-stick direction, measured from the flattened
    /// camera forward.
    /// </summary>
    private void _DoJoystickRotation(int playerNumber, XboxAxis axis, float newAnalogValue)
    {
        if (!XCI.IsPluggedIn(playerNumber))
        {
            Debug.Log("No input device found for player #" + playerNumber);
            return;
        }
        if (selectedAvatar == null)
        {
            Debug.Log("No avatar selected for player #" + playerNumber);
            return;
        }

        if (_IsChevronMoving)
        {
            return;
        }

        if ((selectedAvatar == null && controlledSWAT == null) ||
            selectedAvatar.playerState == PlayerAvatar.PlayerState.DEAD
            || selectedAvatar.GetComponent<Animator>().GetBool("Dead 0"))
        {
            return;
        }

        Transform target = selectedAvatar.transform;

        Vector3 forward = new Vector3(Camera.main.transform.forward.x, 0.0f, Camera.main.transform.forward.z).normalized;
        Vector3 right = new Vector3(forward.z, 0.0f, -forward.x).normalized;

        Vector3 facing = Vector3.Cross(forward, right);

        // Both stick axes are read directly, so an event from either axis turns toward the full
        // stick direction, not only the axis that changed.
        Vector3 stickForward = (XCI.GetAxis(XboxAxis.RightStickX, playerNumber) * right + XCI.GetAxis(XboxAxis.RightStickY, playerNumber) * forward).normalized;
        Vector3 stickFacing = Vector3.Cross(forward, stickForward);

        // The sign of this dot product tells which side of forward the stick points. With forward
        // (0, 0, 1), facing is up: stick right gives direction 1 and angle 360 - 90 = 270, and
        // AngleAxis(-270, up) faces right; stick left gives -1 and angle 90, and AngleAxis(-90,
        // up) faces left.
        float direction = Vector3.Dot(stickFacing, facing);
        if (direction > 0)
        {
            direction = 1;
        }
        else if (direction < 0)
        {
            direction = -1;
        }
        else
        {
            direction = 0;
        }
        
        float angleBetweenForwards = Vector3.Angle(forward, stickForward);
        if (direction > 0)
        {
            angleBetweenForwards = 360.0f - angleBetweenForwards;
        }

        Transform healthBarTransform = selectedAvatar.healthBar.transform;
        Transform interactionButtonTransform = selectedAvatar.interactionButton.transform;

        // The health bar and interaction button are detached during the turn and reattached after,
        // so they keep their world orientation instead of spinning with the avatar.
        healthBarTransform.parent = null;
        interactionButtonTransform.parent = null;
        
        target.rotation = Quaternion.AngleAxis(-angleBetweenForwards, facing);

        healthBarTransform.parent = target;
        interactionButtonTransform.parent = target;
        
        // Turning also cancels collecting.
        if (selectedAvatar.playerState == PlayerAvatar.PlayerState.COLLECTING)
        {
            selectedAvatar.playerState = PlayerAvatar.PlayerState.IDLE;
            selectedAvatar.GetComponent<Animator>().SetBool("Collecting", false);
            _moneyManager.numberOfPlayers--;
            selectedAvatar.GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    /// <summary>
    /// Turns the officer toward the stick direction with LookRotation, using the same
    /// camera-relative axes.
    /// </summary>
    private void _DoSWATJoystickRotation(int playerNumber, XboxAxis axis, float newAnalogValue)
    {
        if (!XCI.IsPluggedIn(playerNumber))
        {
            Debug.Log("No input device found for player #" + playerNumber);
            return;
        }
        if (controlledSWAT == null)
        {
            Debug.Log("No avatar selected for player #" + playerNumber);
            return;
        }

        if (_IsChevronMoving)
        {
            return;
        }

        if (!controlledSWAT.gameObject.activeSelf)
        {
            return;
        }

        Transform target = controlledSWAT.transform;

        Vector3 forward = new Vector3(Camera.main.transform.forward.x, 0.0f, Camera.main.transform.forward.z).normalized;
        Vector3 right = new Vector3(forward.z, 0.0f, -forward.x).normalized;

        /////// IMPORTANT:
        // the value below is added to make sure that the joystick has actually been moved.
        Vector3 stickDirection = XCI.GetAxis(XboxAxis.RightStickX, playerNumber) * right + XCI.GetAxis(XboxAxis.RightStickY, playerNumber) * forward;
        // A sqrMagnitude of 0.1 is a stick deflection of about 0.32.
        if (stickDirection.sqrMagnitude > 0.1f)
        {
            target.rotation = Quaternion.LookRotation(stickDirection, Vector3.up);
        }
    }

    /// <summary>
    /// Picks the color used for the chevron, bullets and GetColorMaterial; RED uses a custom RGB
    /// value, and any value outside the enum gives white.
    /// </summary>
    private void _SetupTeamColor(TeamColor teamColor)
    {
        switch (teamColor)
        {
            case TeamColor.BLUE:
                _playerColor = Color.blue;
                break;
            case TeamColor.GREEN:
                _playerColor = Color.green;
                break;
            case TeamColor.RED:
                _playerColor = new Color(157.0f / 255.0f, 0, 224.0f / 255.0f, 255.0f / 255.0f);
                break;
            case TeamColor.YELLOW:
                _playerColor = Color.yellow;
                break;
            default:
                _playerColor = Color.white;
                break;
        }
    }

    /// <summary>
    /// Resyncs the stored target with the controlled body: the selected avatar if it is idle,
    /// otherwise the officer if there is one; in other cases _movement is left as it is.
    /// </summary>
    public void ResetMovement()
    {
        if (selectedAvatar.playerState == PlayerAvatar.PlayerState.IDLE)
        {
            _movement = selectedAvatar.transform.position;
        }
        else if (controlledSWAT != null)
        {
            _movement = controlledSWAT.transform.position;
        }
    }

    /// <summary>
    /// Returns a new material on every call, so changes to it do not reach the chevron.
    /// </summary>
    public Material GetColorMaterial()
    {
        return new Material(Shader.Find("Sprites/Default")) { color = _playerColor };
    }

    /// <summary>
    /// Counts avatars not in the DEAD state; escaping avatars still count.
    /// </summary>
    public int NumberOfAliveAvatars()
    {
        int retVal = 0;
        avatars.ForEach(
            delegate (PlayerAvatar avatar) {
                if (avatar.playerState != PlayerAvatar.PlayerState.DEAD)
                {
                    retVal = retVal + 1;
                }
            });
        return retVal;
    }

    /// <summary>
    /// Counts avatars that are neither dead nor escaping.
    /// </summary>
    public int NumberOfActiveAvatars()
    {
        int retVal = 0;
        avatars.ForEach(
            delegate (PlayerAvatar avatar) {
                if (avatar.playerState != PlayerAvatar.PlayerState.DEAD && avatar.playerState != PlayerAvatar.PlayerState.ESCAPING)
                {
                    retVal = retVal + 1;
                }
            });
        return retVal;
    }
    
    /// <summary>
    /// Looks up the two HUD icons by the tags "P&lt;n&gt;_HUD_Char_Icon_1" and "_2"; slot 0 pairs
    /// with avatars[0] and slot 1 with avatars[1]. Both tagged objects need an Image.
    /// </summary>
    public void _AssignGUIImages()
    {
        string tag = "P" + playerNumber + "_HUD_Char_Icon_";

		GUIImages[0] = GameObject.FindGameObjectWithTag(tag + "1").GetComponent<Image>();
		GUIImages[1] = GameObject.FindGameObjectWithTag(tag + "2").GetComponent<Image>();
    }

    /// <summary>
    /// Reached when input finds the selected avatar dead, and through the "FORCE_SWAP_n" named
    /// event.
    /// </summary>
    public void ForceChevronSwap()
    {
        int numDeadAvatars = 0;
        avatars.ForEach(
            delegate (PlayerAvatar avatar)
            {
                if (avatar.playerState == PlayerAvatar.PlayerState.DEAD)
                {
                    ++numDeadAvatars;
                }
            });

        // All avatars are dead, take over a SWAT officer.
        if (numDeadAvatars == avatars.Count)
        {
            // With no avatars at all, the dead count also equals the list count (0 = 0), so a
            // takeover starts.
            _TakeOverSWAT();
        }
        // One of the avatars is dead, just switch the chevron.
        else
        {
            // The fire handlers are registered again before swapping, each once: any earlier
            // registration is taken off first.
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftTrigger, _DoFireBullet);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightTrigger, _DoFireBullet);
            _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftTrigger, _DoFireBullet);
            _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightTrigger, _DoFireBullet);
            // _DoAvatarSwap still refuses if the other avatar is dead or a chevron tween is
            // running.
            _DoAvatarSwap(playerNumber, XboxButton.LeftBumper);
        }
    }

    /// <summary>
    /// Spawns an officer at a random spawn point, shows a Revenge effect above it, hands the
    /// officer to this player, strips all input handlers, and starts the chevron trip that
    /// registers the SWAT handlers on arrival.
    /// </summary>
    private void _TakeOverSWAT()
    {
        // The chevron is already moving to a target location, do not do anything.
        if (_SWATChevronMoving != null)
        {
            return;
        }

        // Range with int arguments excludes the upper bound, so any index of spawningPositions can
        // be chosen; at least one spawn position is needed.
        int randomPositionIndex = UnityEngine.Random.Range(0, _waveManager.spawningPositions.Length);
        GameObject newSwat = (GameObject)GameObject.Instantiate(_waveManager.SWATPrefab, _waveManager.spawningPositions[randomPositionIndex].position, _waveManager.spawningPositions[randomPositionIndex].localRotation);

        controlledSWAT = newSwat.GetComponent<SWATAvatar>();

        // Create the revenge good guy.
        GameObject revenge = (GameObject)GameObject.Instantiate(_playerManager.Revenge, new Vector3(newSwat.transform.position.x, newSwat.transform.position.y + 6.0f, newSwat.transform.position.z), Quaternion.identity);
        // The effect is spawned 6 units above the officer and then tilted 45 degrees about the x
        // axis.
        revenge.transform.Rotate(Vector3.right, 45.0f);

        // Shake and growth run together over revengeScaleTime; after the growth finishes and a
        // 0.25 second hold, the fade begins.
        Shake revengeShake = Tweener.Shake(revenge.transform, _playerManager.revengeShakeScale, _playerManager.revengeScaleTime);
        revengeShake.Execute();

        Vector3 defaultScale = revenge.transform.localScale;
        Job revengeGrow = Tweener.ScaleTo(revenge.transform, defaultScale * _playerManager.revengeScaler, _playerManager.revengeScaleTime, Ease.ELASTIC_IN_OUT);

        revengeGrow.HasFinished += delegate ()
        {
            Job holdTimer = Tweener.Wait(revenge.transform, 0.25f);
            holdTimer.HasFinished += delegate ()
            {
                // The fade coroutine runs on the player manager, since Player is not a
                // MonoBehaviour and cannot start one itself.
                _playerManager.StartCoroutine(_FadeOutRevenge(revenge, _playerManager.revengeFadeTime));
            };
            holdTimer.Execute();
        };
        revengeGrow.Execute();

        // Marks the officer as controlled by this player number and resyncs _movement to it,
        // replacing the old avatar position.
        controlledSWAT.IsAIControlled = false;
        controlledSWAT.controlledBy = playerNumber;
        _movement = controlledSWAT.transform.position;

        // Each handler is unregistered five times so that repeated registrations of the same
        // handler are all removed. SWAT handlers are cleared too, in case of an earlier takeover.
        for (int i = 0; i < 5; ++i)
        {
            _eventManager.UnregisterControllerButtonDownEvent(playerNumber, XboxButton.LeftBumper, _DoAvatarSwap);
            _eventManager.UnregisterControllerButtonDownEvent(playerNumber, XboxButton.RightBumper, _DoAvatarSwap);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftTrigger, _DoFireBullet);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightTrigger, _DoFireBullet);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftStickX, _DoJoystickMovement);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftStickY, _DoJoystickMovement);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightStickX, _DoJoystickRotation);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightStickY, _DoJoystickRotation);

            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftTrigger, _DoSWATFireBullet);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightTrigger, _DoSWATFireBullet);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftStickY, _DoSWATJoystickMovement);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftStickX, _DoSWATJoystickMovement);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightStickX, _DoSWATJoystickRotation);
            _eventManager.UnregisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightStickY, _DoSWATJoystickRotation);
        }

        // Switches the officer's state machine into its controlled mode.
        controlledSWAT.GetComponent<FiniteStateMachine>().SetToControlled();
        
        // Stored before starting so the guard at the top sees a trip in progress; the coroutine
        // runs on the officer's object.
        _SWATChevronMoving = _MoveChevronToSWAT(controlledSWAT.transform);

        // Start the chevron moving to SWAT, after SWAT is able to actually move.
        controlledSWAT.StartCoroutine(_SWATChevronMoving);
    }

    /// <summary>
    /// Fades the sprite's alpha linearly from 1 to 0 over time seconds, then destroys the object.
    /// MoveTowards makes elapsed reach time exactly, so the last frame sets alpha to 0. Example:
    /// time 1 with frames of 0.25 gives 0.75, 0.5, 0.25, 0. With time 0 the loop is skipped and the
    /// object is destroyed at once.
    /// </summary>
    private IEnumerator _FadeOutRevenge(GameObject obj, float time)
    {
        float elapsed = 0.0f;

        while (elapsed < time)
        {
            elapsed = Mathf.MoveTowards(elapsed, time, Time.deltaTime);
            Color changingColor = obj.GetComponent<SpriteRenderer>().color;
            changingColor.a = 1.0f - (elapsed / time);
            obj.GetComponent<SpriteRenderer>().color = changingColor;
            yield return null;
        }

        GameObject.Destroy(obj);
    }

    /// <summary>
    /// Waits until any avatar-swap tween has ended, then tweens the chevron to the officer and, on
    /// arrival, parents it there and registers the SWAT handlers.
    /// </summary>
    private IEnumerator _MoveChevronToSWAT(Transform SWATTransform)
    {
        while (_IsChevronMoving)
        {
            yield return null;
        }

        // Zeroes the officer's motion before the trip.
        Rigidbody currentRigidBody = SWATTransform.GetComponent<Rigidbody>();
        currentRigidBody.velocity = Vector3.zero;
        currentRigidBody.angularVelocity = Vector3.zero;

        SWATAvatar targetAvatar = SWATTransform.GetComponent<SWATAvatar>();

        Transform chevronTransform = _chevron.transform;
        chevronTransform.parent = null;
        // Only x and z follow the officer; the chevron keeps its current height.
        Job move = Tweener.MoveTo(chevronTransform, new Vector3(targetAvatar.transform.position.x, chevronTransform.position.y, targetAvatar.transform.position.z), _playerManager.chevronTimeToSwap, Ease.EXPO_IN_OUT);
        Job rotate = Tweener.RotateTo(chevronTransform, targetAvatar.transform.rotation, _playerManager.chevronTimeToSwap, Ease.EXPO_IN_OUT);
        move.HasStarted += delegate ()
        {
            _IsChevronMoving = true;
            rotate.Execute();
        };
        // If the move is stopped early, input is unblocked and _movement resynced to the officer.
        move.HasStoppedWithoutFinishing += delegate ()
        {
            _movement = targetAvatar.transform.position;

            // Make sure the player can move again, now that the chevron has arrived at the target
            _IsChevronMoving = false;
        };
        move.HasFinished += delegate ()
        {
            // Cleared first so that only a finished trip allows the next takeover, and the
            // takeover below can start its own trip.
            _SWATChevronMoving = null;
            // A Unity object destroyed during the tween compares equal to null. In that case
            // another officer is taken over.
            if (targetAvatar == null)
            {
                // The new takeover's coroutine starts at once and yields in its wait loop, because
                // the flag is still true; it goes on in a later frame, after the next line clears
                // the flag.
                _TakeOverSWAT();
                _IsChevronMoving = false;
            }
            else
            {
                chevronTransform.parent = targetAvatar.transform;
                _movement = targetAvatar.transform.position;

                _IsChevronMoving = false;

                // Registered only now, so the officer ignores this player's stick and trigger
                // input during the trip.
                _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftTrigger, _DoSWATFireBullet);
                _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightTrigger, _DoSWATFireBullet);
                _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftStickY, _DoSWATJoystickMovement);
                _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.LeftStickX, _DoSWATJoystickMovement);
                _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightStickX, _DoSWATJoystickRotation);
                _eventManager.RegisterControllerAxisMoveEvent(playerNumber, XboxAxis.RightStickY, _DoSWATJoystickRotation);
                // Each officer death starts another takeover; the guard passes because
                // _SWATChevronMoving was cleared above.
                targetAvatar.HasDied += _TakeOverSWAT;
            }
        };
        move.Execute();
    }

}
