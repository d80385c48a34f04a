/*
 * Converts live game objects to and from serializable save records, and keeps a grid index of
 * stored item ids. Items with a tosaveitemscript are registered in toSaveStuff under integer ids
 * handed out by GetNewKey. On save, RefreshData rebuilds data.nearStuff by passing each registered
 * item through AddToStuff, which stores its position relative to mainWorld.coord along with the
 * state of each optional component; PostSave empties nearStuff again afterwards. On load,
 * SetDataFromSave restores world offsets, the player, the chunk index and sandstorms. Items are
 * recreated through SpawnItem, InitAfterSpawn and LoadStuff, and LoadStuff recursively loads items
 * that part slots, attachments and physics locks point to as it reaches those sections. Buildings
 * are kept in three position-keyed dictionaries written by AddOrRefreshBuilding, and are re-keyed
 * onto a grid when the save's version differs from the running one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class savedatascript : MonoBehaviour {
	/// <summary>
	/// Read only in RefreshData, where its lastPlacedRoad is copied into the save.
	/// </summary>
	public roadGenScript mainRoadScript;

	public newSaveScreenScript saveScreen;
	/// <summary>
	/// Assigned in Awake, so with several instances it points at whichever ran Awake last.
	/// </summary>
	public static savedatascript d;
	/// <summary>
	/// Grid step used by SetDataFromSave to re-key building entries: each coordinate is rounded to
	/// a multiple of this value.
	/// </summary>
	public static double buildingRounding = 20d;
	/// <summary>
	/// Edge length of the square cells in itemChunks. SnapChunkPos truncates coordinates toward
	/// zero onto multiples of this value.
	/// </summary>
	public static double itemChunkSize = 25000d;

	/// <summary>
	/// Save metadata, mirrored with data.properties by RefreshProperties and SetDataFromSave.
	/// </summary>
	public saveproperties properties;
	/// <summary>
	/// The serializable save record that every save and load path here reads from or writes to.
	/// </summary>
	public savedata data;
	/// <summary>
	/// Live items keyed by save id. LoadStuff restores nothing unless the item's id is already
	/// present here. The recursive loads also test this dictionary to find out whether a referenced
	/// item now exists.
	/// </summary>
	public Dictionary<int, tosaveitemscript> toSaveStuff = new Dictionary<int, tosaveitemscript>();
	/// <summary>
	/// Maps a chunk origin from SnapChunkPos to the ids of stored items in that cell. AddToChunk
	/// does not check for ids already in a list, so one id can appear twice in a cell or in several
	/// cells.
	/// </summary>
	public Dictionary<doublecoord2, List<int>> itemChunks = new Dictionary<doublecoord2, List<int>>();
	/// <summary>
	/// RefreshData calls RefreshMemory on each entry during a save.
	/// </summary>
	public List<buildingscript> buildings;
    /// <summary>
    /// Scratch slot reused by every SpawnItem call; only the value just returned is meaningful.
    /// </summary>
    private GameObject tempG;
    /// <summary>
    /// Scratch slot for each sandstorm instantiated in SetDataFromSave.
    /// </summary>
    private sandstormscript tempCurrentStorm;

	/// <summary>
	/// Registers a new item under a fresh id from GetNewKey and stamps that id on the item, so
	/// later saves and id references can find it.
	/// </summary>
	public void AddNew(tosaveitemscript _tosave){
		int _key = GetNewKey();
		toSaveStuff.Add(_key, _tosave);
		// idInSave must equal the dictionary key, because AddToStuff, the chunk index and saved
		// cross-references all use idInSave as the key.
		_tosave.idInSave = _key;
		AddedNew(_key);
	}

	/// <summary>
	/// data.lastID is a persisted counter, and zero means it has not been set yet. In that case the
	/// first call scans every key in toSaveStuff, nearStuff and farStuff and continues from the
	/// largest. For keys 3, 7 and 5 the scan leaves 7, and the call returns 8; later calls simply
	/// increment. If all three dictionaries are empty, the scan leaves int.MinValue and the call
	/// returns int.MinValue + 1.
	/// </summary>
	public int GetNewKey(){
		if (data.lastID == 0) {
			data.lastID = int.MinValue;
			foreach (KeyValuePair<int, tosaveitemscript> item in toSaveStuff) {
				if (data.lastID <= item.Key) {
					data.lastID = item.Key;
				}
			}
			foreach (KeyValuePair<int, save_prefab> item in data.nearStuff) {
				if (data.lastID <= item.Key) {
					data.lastID = item.Key;
				}
			}
			foreach (KeyValuePair<int, save_prefab> item in data.farStuff) {
				if (data.lastID <= item.Key) {
					data.lastID = item.Key;
				}
			}
		}
		// Incrementing before returning means the handed-out key is one past the largest known
		// key. The new value stays stored, so the next call skips the scan.
		data.lastID++;
		return data.lastID;
	}

	/// <summary>
	/// Registers an item under a known id, as when restoring from a save. A duplicate id is logged
	/// and ignored, which leaves both the existing entry and this item's idInSave untouched.
	/// </summary>
	public void AddNew(tosaveitemscript _tosave, int _key){
		if (toSaveStuff.ContainsKey(_key)) {
			Debug.Log("CLOG Error Key Already Added ("+_key.ToString()+") (savedatascript.AddNew())");
			return;
		}
		toSaveStuff.Add(_key, _tosave);
		_tosave.idInSave = _key;
		AddedNew(_key);
	}

	public void AddedNew(int _key){
	}

	/// <summary>
	/// Writes a snapshot into farStuff and indexes it in itemChunks. The snapshot takes its
	/// position from useThisForDistance, while the chunk comes from the item's own transform
	/// position, so the two can sit in different cells when those points differ.
	/// </summary>
	public void AddToFarStuff(tosaveitemscript _tosave){
		AddToStuff(_tosave, data.farStuff);
		AddToChunk (_tosave.transform.position.x, _tosave.transform.position.z, _tosave.idInSave);
	}

	/// <summary>
	/// Converts world-space x and z into coordinates relative to mainWorld.coord before indexing.
	/// The double overload expects values that are already relative, like those stored in
	/// save_prefab.
	/// </summary>
	public void AddToChunk(float x, float y, int id){
		AddToChunk (-mainscript.M.mainWorld.coord.x + x, -mainscript.M.mainWorld.coord.z + y, id);
	}


	public void AddToChunk(double x, double y, int id){
		// Any exception while snapping or inserting is logged and swallowed, so the item simply
		// stays out of the index.
		try {
			doublecoord2 chunkpos = SnapChunkPos (x, y);
			// A cell is created the first time an id falls into it.
			if (!itemChunks.ContainsKey (chunkpos))
				itemChunks.Add (chunkpos, new List<int> ());
			itemChunks [chunkpos].Add (id);
		} catch(Exception e){
			Debug.Log ("CLOG AddToChunk ERROR: " + e.Message);
		}
	}
	/// <summary>
	/// Finds the cell from the item's present transform position, so it only finds the id if the
	/// item is still in the cell it was indexed under. List.Remove drops only the first occurrence
	/// of the id.
	/// </summary>
	public void RemoveFromChunk(tosaveitemscript _tosave){
		doublecoord2 chunkpos = SnapChunkPos (_tosave.transform.position.x, _tosave.transform.position.z);
		// A missing cell or an id that is not in the cell is passed over silently.
		if (itemChunks.ContainsKey (chunkpos) && itemChunks [chunkpos].Contains(_tosave.idInSave))
			itemChunks [chunkpos].Remove (_tosave.idInSave);
	}

	/// <summary>
	/// World-space overload: subtracts mainWorld.coord x and z, then snaps the result.
	/// </summary>
	public static doublecoord2 SnapChunkPos(float x, float y){
		return SnapChunkPos(-mainscript.M.mainWorld.coord.x+x, -mainscript.M.mainWorld.coord.z+y);
	}
		
	/// <summary>
	/// Math.Truncate rounds toward zero. With a chunk size of 25000, 30000 maps to 25000 and -30000
	/// maps to -25000, while both 10000 and -10000 map to 0. The cell keyed 0 therefore spans from
	/// -25000 to 25000 exclusive on each axis, while every other cell is one chunk wide.
	/// </summary>
	public static doublecoord2 SnapChunkPos(double x, double y){
		return new doublecoord2 {
			x=Math.Truncate (x/itemChunkSize)*itemChunkSize,
			y=Math.Truncate (y/itemChunkSize)*itemChunkSize
		};
	}

	/// <summary>
	/// Builds a save_prefab from a live item and adds it to the given dictionary under the item's
	/// idInSave. Each optional component block runs only when that component reference is non-null;
	/// otherwise the matching save field stays null, and LoadStuff checks for that null before
	/// restoring anything.
	/// </summary>
	public void AddToStuff(tosaveitemscript _tosave, Dictionary<int, save_prefab> _dict){
		// A null item, or an item with no distance transform, is logged and skipped without adding
		// a record.
		if (_tosave == null) {
			Debug.Log ("CLOG ERROR AddToStuff _tosave=null");
			return;
		}
		if (_tosave.useThisForDistance == null) {
			Debug.Log ("CLOG ERROR AddToStuff _tosave.useThisForDistance=null "+_tosave.gameObject.name, _tosave.gameObject);
			return;
		}
		// Position comes from useThisForDistance and rotation from the item's own transform.
		// Example: with mainWorld.coord.x at -1000 and the item at world x 50, the stored x is
		// 1050. SpawnItem later adds the coordinate back: -1000 + 1050 gives 50 again, or the same
		// relative place if the world offset has moved since.
		save_prefab _value = new save_prefab (
			                     _tosave.category, 
			                     _tosave.id, 
			                     _tosave.useThisForDistance.position.x - mainscript.M.mainWorld.coord.x, 
			                     _tosave.useThisForDistance.position.y - mainscript.M.mainWorld.coord.y, 
			                     _tosave.useThisForDistance.position.z - mainscript.M.mainWorld.coord.z, 
			                     _tosave.transform.eulerAngles.x, 
			                     _tosave.transform.eulerAngles.y, 
			                     _tosave.transform.eulerAngles.z);
		_value.buried = _tosave.buried;
		// inIninventory is copied only when P is present; otherwise it keeps the default of a new
		// save_prefab.
		if (_tosave.P != null)
			_value.inIninventory = _tosave.P.inIninventory;

		if (_tosave.partconditions != null && _tosave.partconditions.Length > 0) {
			_value.partconditions = new save_partcondition[_tosave.partconditions.Length];
			for (int i = 0; i < _value.partconditions.Length; i++) {
				_value.partconditions [i] = new save_partcondition ();
				_value.partconditions [i].state = _tosave.partconditions [i].state;
				_value.partconditions [i].state2 = _tosave.partconditions [i].state2;
				_value.partconditions [i].state3 = _tosave.partconditions [i].state3;
				_value.partconditions [i].slectedRandomTipus = _tosave.partconditions [i].slectedRandomTipus;
				// Only red, green and blue are stored; LoadStuff rebuilds the Color from these
				// three values.
				_value.partconditions [i].color = new float[3]{ _tosave.partconditions [i].color.r, _tosave.partconditions [i].color.g, _tosave.partconditions [i].color.b };
			}
		}

		if (_tosave.ammo != null) {
			_value.ammo = new save_ammo ();
			// The int ammo, the float ammo and floatOrInt are all stored, so either representation
			// can be restored.
			_value.ammo.count = _tosave.ammo.GetIntAmmo ();
			_value.ammo.floatOrInt = _tosave.ammo.floatOrInt;
			_value.ammo.fammo = _tosave.ammo.GetFloatAmmo();
			_value.ammo.type = (int)_tosave.ammo.tipus;
		}

		if (_tosave.weapon != null) {
			_value.weapon = new save_weapon ();
			if (_tosave.weapon.bbgun != null) {
				_value.weapon.bbgun = new save_bbgun ();
				_value.weapon.bbgun.power = _tosave.weapon.bbgun.power;
			}
			if (_tosave.weapon.revolver != null) {
				_value.weapon.revolver = new save_revolver ();
				// The bullet flags are copied into a new array element by element, so the record
				// does not share the live array.
				_value.weapon.revolver.bullets = new bool[_tosave.weapon.revolver.bullets.Length];
				for (int i = 0; i < _tosave.weapon.revolver.bullets.Length; i++) {
					_value.weapon.revolver.bullets [i] = _tosave.weapon.revolver.bullets [i];
				}
				_value.weapon.revolver.CylinderRotation = _tosave.weapon.revolver.CylinderRotated;
			}
			_value.weapon.FRValue = _tosave.weapon.FRValue;
			_value.weapon.hasMag = _tosave.weapon.hasMag;
		}


		// Each tank's fluid list becomes two parallel arrays of equal length, one for type as an
		// int and one for amount. Index j refers to the same fluid in both arrays.
		if (_tosave.tanks != null) {
			_value.tanks = new save_tankscript[_tosave.tanks.Length];
			int _count;
			for (int i = 0; i < _value.tanks.Length; i++) {
				_value.tanks[i] = new save_tankscript ();
				_count = _tosave.tanks[i].F.fluids.Count;
				_value.tanks[i].amount = new float[_count];
				_value.tanks[i].type = new int[_count];
				for (int j = 0; j < _count; j++) {
					_value.tanks[i].type [j] = (int)_tosave.tanks[i].F.fluids[j].type;
					_value.tanks[i].amount [j] = _tosave.tanks[i].F.fluids[j].amount;
				}
			}
		}
		if (_tosave.tankcapscripts != null) {
			int _count = _tosave.tankcapscripts.Length;
			_value.tankcapscripts = new save_tankcapscript[_count];
			for (int i = 0; i < _count; i++) {
				_value.tankcapscripts [i] = new save_tankcapscript ();
				_value.tankcapscripts [i].valve = _tosave.tankcapscripts[i].valve;
			}
		}
		if (_tosave.partslotscripts != null) {
			int _count = _tosave.partslotscripts.Length;
			_value.partslotscripts = new save_partslotscript[_count];
			bool hasP;
			for (int i = 0; i < _count; i++) {
				_value.partslotscripts [i] = new save_partslotscript ();
				// A slotted part is saved by reference. Only its idInSave is kept, and LoadStuff
				// looks up that id, or spawns it, to refill the slot.
				hasP = _tosave.partslotscripts[i].part != null;
				_value.partslotscripts[i].hasPart = hasP;
				if (hasP) {
					_value.partslotscripts[i].partID = _tosave.partslotscripts[i].part.tosaveitem.idInSave;

				}
			}
		}
		if (_tosave.usables != null) {
			// Each save_usablescript is built from the live usable at the same index. LoadStuff
			// writes it back through SetTosave.
			_value.usable = new save_usablescript[_tosave.usables.Length];
			for (int i = 0; i < _value.usable.Length; i++) {
				_value.usable [i] = new save_usablescript (_tosave.usables[i]);
			}
		}
		if (_tosave.radio != null) {
			_value.radio = new save_radioscript ();
			_value.radio.ON = _tosave.radio.ON;
			_value.radio.volume = _tosave.radio.v;
			_value.radio.teker = _tosave.radio.currentTeker;
			_value.radio.amfm = _tosave.radio.amfm;
		}
		if (_tosave.meter != null) {
			_value.meter = new save_meterscript ();
			// Both meter lists are stored together with their tipus, so LoadStuff can match
			// entries by tipus instead of by position.
			_value.meter.mutatok = new save_meterscript.save_meter[_tosave.meter.mutatok.Count];
			_value.meter.szamlapok = new save_meterscript.save_meter[_tosave.meter.szamlapok.Count];

			for (int i = 0; i < _tosave.meter.mutatok.Count; i++) {
				_value.meter.mutatok[i] = new save_meterscript.save_meter ();
				_value.meter.mutatok [i].value = _tosave.meter.mutatok [i].value;
				_value.meter.mutatok [i].tipus = _tosave.meter.mutatok [i].tipus;
			}
			for (int i = 0; i < _tosave.meter.szamlapok.Count; i++) {
				_value.meter.szamlapok[i] = new save_meterscript.save_meter ();
				_value.meter.szamlapok [i].value = _tosave.meter.szamlapok [i].value;
				_value.meter.szamlapok [i].tipus = _tosave.meter.szamlapok [i].tipus;
			}
		}
		if (_tosave.car != null) {
			_value.car = new save_carscript ();
			_value.car.steer = _tosave.car.steer;
			_value.car.handbrake = _tosave.car.handbrake;
			_value.car.bhandbrake = _tosave.car.BhandBrake;
			_value.car.distance = _tosave.car.distance;
			_value.car.ignition = _tosave.car.ignition;
			_value.car.lampak = _tosave.car.lampak;
			_value.car.gear = _tosave.car.gear;
			// For blood, only the ON state is kept; on load, a true value leads to GotDirty being
			// called.
			if (_tosave.car.blood != null)
				_value.car.blood = _tosave.car.blood.ON;
		}
		if (_tosave.engine != null) {
			_value.engine = new save_engine ();
			_value.engine.rpm = _tosave.engine.rpm;
			_value.engine.temp = _tosave.engine.temp;
		}
		if (_tosave.flashlight != null) {
			_value.flashlight = new save_flashlightscrip ();
			_value.flashlight.ON = _tosave.flashlight.ON;
			// Stores one broken flag per lamp, in Lamps order.
			_value.flashlight.broken = new bool[_tosave.flashlight.Lamps.Count];
			for (int i = 0; i < _value.flashlight.broken.Length; i++) {
				_value.flashlight.broken[i] = _tosave.flashlight.Lamps[i].broken;
			}
		}
		if (_tosave.attachable != null) {
			_value.attachable = new save_attachable ();
			// An attachment counts as attached if it is attached or flagged reatach, but only when
			// its target item exists. Otherwise the target ids and attach position are not
			// written, and pos stays null.
			_value.attachable.attached = (_tosave.attachable.attached || _tosave.attachable.reatach) && _tosave.attachable.targetTosave != null;
			if (_value.attachable.attached) {
				_value.attachable.hasColliderOrTarget = _tosave.attachable.hasColliderOrTarget;
				_value.attachable.colliderOrTarget = _tosave.attachable.colliderOrTarget;
				// The target is stored by idInSave, so the link can be rebuilt after both items
				// are respawned.
				_value.attachable.attachedID = _tosave.attachable.targetTosave.idInSave;
				_value.attachable.colliderOrTargetID = _tosave.attachable.colliderOrTargetId;
				_value.attachable.pos = new float[3];
				_value.attachable.pos [0] = _tosave.attachable.pointLocalPos.x;
				_value.attachable.pos [1] = _tosave.attachable.pointLocalPos.y;
				_value.attachable.pos [2] = _tosave.attachable.pointLocalPos.z;
			}
		}
		if (_tosave.nyul != null) {
			_value.nyul = new save_nyulscript ();
			_value.nyul.size = _tosave.nyul.size;
			_value.nyul.hp = _tosave.nyul.breakable.shootHealth;
			_value.nyul.alive = _tosave.nyul.senses.alive;
			_value.nyul.hasEars = _tosave.nyul.senses.hasEars;
			_value.nyul.hasEyes = _tosave.nyul.senses.hasEyes;
		}
		if (_tosave.ragdollPos != null) {
			// SaveData is called first so that posx, posy, posz and rots reflect the current pose.
			// The length of posx sets how many child entries are written.
			_tosave.ragdollPos.SaveData ();
			int _count = _tosave.ragdollPos.posx.Length;
			_value.ragdollpos = new save_ragdollpos ();
			_value.ragdollpos.childs = new fposrot[_count];
			for (int i = 0; i < _count; i++) {
				_value.ragdollpos.childs [i] = new fposrot ();
				_value.ragdollpos.childs[i].px = _tosave.ragdollPos.posx[i];
				_value.ragdollpos.childs[i].py = _tosave.ragdollPos.posy[i];
				_value.ragdollpos.childs[i].pz = _tosave.ragdollPos.posz[i];
				_value.ragdollpos.childs[i].rx = _tosave.ragdollPos.rots[i].x;
				_value.ragdollpos.childs[i].ry = _tosave.ragdollPos.rots[i].y;
				_value.ragdollpos.childs[i].rz = _tosave.ragdollPos.rots[i].z;
			}
		}
		if (_tosave.busdoorscript != null) {
			_value.busdoorscript = new save_busdoors ();
			_value.busdoorscript.Bopened = new bool[_tosave.busdoorscript.doors.Length];
			_value.busdoorscript.Bsigned = new bool[_tosave.busdoorscript.doors.Length];
			for (int i = 0; i < _value.busdoorscript.Bopened.Length; i++) {
				_value.busdoorscript.Bopened [i] = _tosave.busdoorscript.doors [i].Bopened;
				_value.busdoorscript.Bsigned [i] = _tosave.busdoorscript.doors [i].Bsigned;
			}
		}

		// Colors are skipped when the array is empty as well as when it is null.
		if (_tosave.colors != null && _tosave.colors.Length > 0) {
			_value.colors = new save_color[_tosave.colors.Length];
			for (int i = 0; i < _value.colors.Length; i++) {
				_value.colors [i] = new save_color ();
				// Alpha is not stored; LoadStuff restores each color with alpha 1.
				_value.colors [i].c = new float[3];
				_value.colors [i].c [0] = _tosave.colors [i].color.r;
				_value.colors [i].c [1] = _tosave.colors [i].color.g;
				_value.colors [i].c [2] = _tosave.colors [i].color.b;
			}
		}
		if (_tosave.slideOnCollider != null) {
			_value.slideOnCollider = new save_slideOnCollider ();
			_value.slideOnCollider.disabled = _tosave.slideOnCollider.disabled;
		}
		if (_tosave.rendszam != null) {
			_value.rendszam = new save_rendszam ();
			_value.rendszam.S = _tosave.rendszam.S;
		}
		if (_tosave.randoms != null) {
			_value.randoms = new save_randomType[_tosave.randoms.Length];
			for (int i = 0; i < _value.randoms.Length; i++) {
				_value.randoms[i] = new save_randomType ();
				_value.randoms [i].tipus = _tosave.randoms [i].rtipus;
			}
		}
		if (_tosave.door_rots != null) {
			_value.door_rots = new save_door_rot[_tosave.door_rots.Length];
			for (int i = 0; i < _value.door_rots.Length; i++) {
				_value.door_rots[i] = new save_door_rot ();
				_value.door_rots [i].state = _tosave.door_rots [i].state;
			}
		}
		if (_tosave.ginlamp != null) {
			_value.ginlamp = new save_ginlamp ();
			_value.ginlamp.value = _tosave.ginlamp.value;
		}
		if (_tosave.wear != null) {
			_value.wear = new save_wear ();
			_value.wear.player = _tosave.wear.player;
		}
		if (_tosave.food != null) {
			_value.food = new save_food ();
			_value.food.ateOnce = _tosave.food.ateOnce;
			_value.food.hp = _tosave.food.hp;
			_value.food.index = _tosave.food.index;
		}
		if (_tosave.outfit != null) {
			_value.outfit = new save_outfit ();
			_value.outfit.selectedCharacter = _tosave.outfit.selectedCharacter;
			// Only the segments of the currently selected character are stored, and the array
			// length comes from that character's segment count.
			_value.outfit.segments = new save_outfitsegment[_tosave.outfit.characters [_tosave.outfit.selectedCharacter].ch.segments.Length];
			for (int i = 0; i < _value.outfit.segments.Length; i++) {
				_value.outfit.segments [i] = new save_outfitsegment ();
				_value.outfit.segments [i].enabled = _tosave.outfit.characters [_tosave.outfit.selectedCharacter].ch.segments [i].BEnabled;
				_value.outfit.segments [i].r = _tosave.outfit.characters [_tosave.outfit.selectedCharacter].ch.segments [i].Ccolor.r;
				_value.outfit.segments [i].g = _tosave.outfit.characters [_tosave.outfit.selectedCharacter].ch.segments [i].Ccolor.g;
				_value.outfit.segments [i].b = _tosave.outfit.characters [_tosave.outfit.selectedCharacter].ch.segments [i].Ccolor.b;
			}
		}
		if (_tosave.randomScales != null) {
			_value.randomScales = new save_randomScale[_tosave.randomScales.Length];
			for (int i = 0; i < _value.randomScales.Length; i++) {
				_value.randomScales [i] = new save_randomScale ();
				// Each random-scale entry becomes three parallel per-axis float arrays with one
				// element per scale.
				_value.randomScales [i].x = new float[_tosave.randomScales [i].scales.Length];
				_value.randomScales [i].y = new float[_tosave.randomScales [i].scales.Length];
				_value.randomScales [i].z = new float[_tosave.randomScales [i].scales.Length];
				for (int j = 0; j < _tosave.randomScales [i].scales.Length; j++) {
					_value.randomScales [i].x [j] = _tosave.randomScales [i].scales [j].scale.x;
					_value.randomScales [i].y [j] = _tosave.randomScales [i].scales [j].scale.y;
					_value.randomScales [i].z [j] = _tosave.randomScales [i].scales [j].scale.z;
				}
			}
		}
		if (_tosave.painting != null) {
			_value.painting = new save_painting (_tosave.painting);
		}
		if (_tosave.npc != null) {
			_value.newai = new save_newai (_tosave.npc);
		}
		if (_tosave.P != null) {
			_value.isPhyslocked = _tosave.P.isPhyslocked;
			_value.phyLockID = _tosave.P.physLockID;
			_value.phyLockParentID = _tosave.P.physLockParentID;
		}

		// An existing record is kept. A second call for the same idInSave on the same dictionary
		// adds nothing, which is why RefreshData clears nearStuff before refilling it.
		if(!_dict.ContainsKey(_tosave.idInSave))
			_dict.Add (_tosave.idInSave, _value);
	}

	/// <summary>
	/// Scratch values shared by all spawns; tempPos is set by the SpawnItem overload that converts
	/// stored relative positions.
	/// </summary>
	public Vector3 tempPos;
	public Vector3 tempRot;

	/// <summary>
	/// Instantiates the prefab that itemdatabase.d.ReturnItem returns for the record's category and
	/// prefab ids, at the given world position and rotated by the stored Euler angles.
	/// </summary>
	public GameObject SpawnItem(save_prefab _value, Vector3 _pos, int _key){
		tempRot = new Vector3 (_value.transform.rot.x, _value.transform.rot.y, _value.transform.rot.z);
		tempG = (GameObject)Instantiate (
			itemdatabase.d.ReturnItem (_value.categoryID, _value.prefabID), 
			_pos, 
			Quaternion.Euler (tempRot)
		);
		return tempG;
	}

	/// <summary>
	/// Finds the tosaveitemscript on a freshly spawned object and calls FStart with the save key.
	/// If the root has none, it falls back to the one on the childunparent component's g. Returns
	/// null when neither is found, and FStart is not called in that case.
	/// </summary>
	public tosaveitemscript InitAfterSpawn(GameObject _GO, int _key){
		tosaveitemscript temp_tosave = _GO.GetComponent<tosaveitemscript> ();
		if (temp_tosave == null) {
			if (_GO.GetComponent<childunparent> () != null) {
				temp_tosave = _GO.GetComponent<childunparent> ().g.GetComponent<tosaveitemscript> ();
				if (temp_tosave != null) {
					temp_tosave.FStart (_key);
				}
			}
		} else
			temp_tosave.FStart (_key);
		
		return temp_tosave;
	}

	/// <summary>
	/// Restores saved component state onto the live item registered under _key. The temp_tosave
	/// argument is replaced by the toSaveStuff entry, so what matters in calls is the spawning done
	/// while building that argument. Each component has its own try/catch: a failing block is
	/// logged and the remaining blocks still run. buried and loaded are set at the end.
	/// </summary>
	public void LoadStuff(tosaveitemscript temp_tosave, save_prefab _value, int _key){
		int _key2 = -1;
		// Spawned items get no state here unless spawning registered their key in toSaveStuff;
		// otherwise the call only logs.
		if (!toSaveStuff.ContainsKey (_key)) {
			Debug.Log("nokey: " + _key + " item: " + itemdatabase.d.ReturnItem(_value.categoryID, _value.prefabID));
			return;
		}
		temp_tosave = toSaveStuff [_key];
		// An item that is already restored is left alone. This also turns the second of the paired
		// farStuff and nearStuff calls below into a no-op.
		if (temp_tosave.loaded) {
			return;
		}
		// On a multiplayer peer that is not the server, nothing is restored locally; the record is
		// requested by key through sns.s.SRequestData instead.
		if (!mainscript.M.isServerOrNoMulti ()) {
			sns.s.SRequestData (_key);
			return;
		}
		// PreLoadStuff runs before any component field is written.
		temp_tosave.PreLoadStuff ();

		// partconditionscript
		try {
			if (temp_tosave.partconditions != null && _value.partconditions != null) {
				// Per-index loops run to the shorter of the live and saved arrays. A prefab with
				// more or fewer components than the save gets the overlapping entries, and the
				// rest keep their prefab state.
				for (int i = 0; i < temp_tosave.partconditions.Length && i < _value.partconditions.Length; i++) {
					temp_tosave.partconditions [i].state = _value.partconditions [i].state;
					temp_tosave.partconditions [i].state2 = _value.partconditions [i].state2;
					temp_tosave.partconditions [i].state3 = _value.partconditions [i].state3;
					temp_tosave.partconditions [i].slectedRandomTipus = _value.partconditions [i].slectedRandomTipus;
					temp_tosave.partconditions [i].color = new Color (_value.partconditions [i].color [0], _value.partconditions [i].color [1], _value.partconditions [i].color [2]);
					temp_tosave.partconditions [i].randomStart = false;
					temp_tosave.partconditions [i].isChildnewColor = false;
					temp_tosave.partconditions [i].chanceToRandom = -1f;
					temp_tosave.partconditions [i].loaded = true;
				}
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error partconditionscript load: " + temp_tosave.gameObject.name + "\n" +e.Message);
		}

		// ammoscript
		try {
			if (temp_tosave.ammo != null && _value.ammo != null) {
				temp_tosave.ammo.SetIntAmmo (_value.ammo.count);
				temp_tosave.ammo.floatOrInt = _value.ammo.floatOrInt;
				temp_tosave.ammo.SetFloatAmmo (_value.ammo.fammo);
				// The ammo type was saved as an int and is cast back to mainscript.ammoType.
				temp_tosave.ammo.tipus = (mainscript.ammoType)_value.ammo.type;
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error ammo load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		// weaponscript
		try {
			if (temp_tosave.weapon != null && _value.weapon != null) {
				if (_value.weapon.bbgun != null && temp_tosave.weapon.bbgun != null) {
					temp_tosave.weapon.bbgun.power = _value.weapon.bbgun.power;
				}
				if (_value.weapon.revolver != null && temp_tosave.weapon.revolver != null) {
					// A fresh array sized from the save replaces the live bullets. The cylinder is
					// rotated and LoadedFromSave is called only after the bullets are in place.
					temp_tosave.weapon.revolver.bullets = new bool[_value.weapon.revolver.bullets.Length];
					for (int i = 0; i < _value.weapon.revolver.bullets.Length; i++) {
						temp_tosave.weapon.revolver.bullets [i] = _value.weapon.revolver.bullets [i];
					}
					temp_tosave.weapon.revolver.RotateTo (_value.weapon.revolver.CylinderRotation);
					temp_tosave.weapon.revolver.LoadedFromSave ();
				}
				temp_tosave.weapon.FRValue = _value.weapon.FRValue;
				temp_tosave.weapon.hasMag = _value.weapon.hasMag;
				// Csoletores receives FRValue as both arguments, and Refresh(false) runs after
				// every weapon field is set.
				temp_tosave.weapon.Csoletores(temp_tosave.weapon.FRValue, temp_tosave.weapon.FRValue);
				temp_tosave.weapon.Refresh (false);
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error weapon load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		// tankscript
		try {
			if (temp_tosave.tanks != null && _value.tanks != null) {
				for (int i = 0; i < temp_tosave.tanks.Length && i < _value.tanks.Length; i++) {
					// Each tank is FStarted before its fluid list is cleared and refilled from the
					// parallel type and amount arrays; Upd(false) runs last.
					temp_tosave.tanks [i].FStart ();
					temp_tosave.tanks [i].F.fluids.Clear ();
					for (int j = 0; j < _value.tanks[i].amount.Length; j++) {
						temp_tosave.tanks [i].F.fluids.Add (new mainscript.fluid ((mainscript.fluidenum)_value.tanks [i].type [j], _value.tanks [i].amount [j]));
					}
					temp_tosave.tanks [i].Upd (false);
				}
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error tankscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		// tankcapscript
		try {
			if (temp_tosave.tankcapscripts != null && _value.tankcapscripts != null) {
				for (int i = 0; i < temp_tosave.tankcapscripts.Length && i < _value.tankcapscripts.Length; i++) {
					temp_tosave.tankcapscripts [i].valve = _value.tankcapscripts [i].valve;
					// UpdCap(false) is called right after each valve value is restored.
					temp_tosave.tankcapscripts [i].UpdCap (false);
				}
			}


		} catch (Exception e) {
			Debug.Log ("CLOG Error tankcapscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}
		// partslotscript
		try {
			if (temp_tosave.partslotscripts != null && _value.partslotscripts != null) {
				for (int i = 0; i < temp_tosave.partslotscripts.Length && i < _value.partslotscripts.Length; i++) {

					// Slot contents are resolved by id. If the part is not live yet, its record is
					// spawned and loaded from nearStuff, or from farStuff if it is only there,
					// before the slot is filled; this recurses into LoadStuff for the part.
					if (_value.partslotscripts[i].hasPart) {
						_key2 = _value.partslotscripts [i].partID;
						if (!toSaveStuff.ContainsKey(_key2)) {
							if (data.nearStuff.ContainsKey (_key2)) {
								LoadStuff (
									InitAfterSpawn(SpawnItem (data.nearStuff[_key2], _key2),_key2), 
									data.nearStuff [_key2],
									_key2
								);
							} else if (data.farStuff.ContainsKey (_key2)) {
								LoadStuff (
									InitAfterSpawn(SpawnItem (data.farStuff[_key2], _key2),_key2), 
									data.farStuff [_key2],
									_key2
								);
							}
						}
						// The check is repeated because the id exists only if the spawned item
						// registered itself. A live item that has no part component is logged
						// instead of crafted into the slot.
						if (toSaveStuff.ContainsKey (_key2)) {
							if (toSaveStuff [_key2].part == null) {
								Debug.Log ("toSaveStuff[" + _key2.ToString() + "].part=null, name: " + toSaveStuff [_key2].gameObject.name, temp_tosave.gameObject);
							} else {
								temp_tosave.partslotscripts [i].Craft (toSaveStuff [_key2].part);
							}
						}
					}
				}
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error partslotscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//useablescript
		try {
			if (temp_tosave.usables != null && _value.usable != null) {
				for (int i = 0; i < temp_tosave.usables.Length && i < _value.usable.Length; i++) {
					// Each saved usable writes into the live usable at the same index.
					_value.usable [i].SetTosave (temp_tosave.usables[i]);
				}
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error useablescript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//radioscript
		try {
			if (temp_tosave.radio != null && _value.radio != null) {
				temp_tosave.radio.ON = _value.radio.ON;
				temp_tosave.radio.v = _value.radio.volume;
				temp_tosave.radio.currentTeker = _value.radio.teker;
				temp_tosave.radio.amfm = _value.radio.amfm;
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error radioscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//meterscript
		try {
			if (temp_tosave.meter != null && _value.meter != null) {
				// Saved entries are matched by tipus, not by index. If several saved entries share
				// a tipus, the last one wins, and live entries with no match keep their value.
				for (int i = 0; i < temp_tosave.meter.mutatok.Count; i++) {
					for (int j = 0; j < _value.meter.mutatok.Length; j++) {
						if (temp_tosave.meter.mutatok [i].tipus == _value.meter.mutatok [j].tipus) {
							temp_tosave.meter.mutatok [i].value = _value.meter.mutatok [j].value;
						}
					}
				}
				for (int i = 0; i < temp_tosave.meter.szamlapok.Count; i++) {
					for (int j = 0; j < _value.meter.szamlapok.Length; j++) {
						if (temp_tosave.meter.szamlapok [i].tipus == _value.meter.szamlapok [j].tipus) {
							temp_tosave.meter.szamlapok [i].value = _value.meter.szamlapok [j].value;
						}
					}
				}

			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error meterscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//carscript
		try {
			if (temp_tosave.car != null && _value.car != null) {
				temp_tosave.car.steer = _value.car.steer;
				temp_tosave.car.BhandBrake = _value.car.bhandbrake;
				temp_tosave.car.prevHandBrake = temp_tosave.car.handbrake = _value.car.handbrake;
				temp_tosave.car.distance = _value.car.distance;
				temp_tosave.car.ignition = _value.car.ignition;
				temp_tosave.car.gear = _value.car.gear;
				temp_tosave.car.lampak = _value.car.lampak;
				if (_value.car.blood)
					temp_tosave.car.blood.GotDirty ();
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error carscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//enginescript
		try {
			if (temp_tosave.engine != null && _value.engine != null) {
				temp_tosave.engine.rpm = _value.engine.rpm;
				temp_tosave.engine.temp = _value.engine.temp;
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error enginescript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//flashlightscript
		try {
			if (temp_tosave.flashlight != null && _value.flashlight != null) {
				temp_tosave.flashlight.ON = _value.flashlight.ON;
				// Lamps beyond the saved broken array keep their prefab state; Refresh(true) runs
				// after the flags are copied.
				for (int i = 0; i < temp_tosave.flashlight.Lamps.Count && i < _value.flashlight.broken.Length; i++) {
					temp_tosave.flashlight.Lamps [i].broken = _value.flashlight.broken [i];
				}
				temp_tosave.flashlight.Refresh (true);
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error flashlightscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//attachablescript
		try {

			// This runs whenever the save has an attachable record, even if the live item has no
			// attachablescript. In that case, when the item has a pickupable, one is added at
			// runtime: it attaches at a collider point with locked rotation and parenting, and
			// collects the Collider of each entry in P.cols.
			if (_value.attachable != null) {
				_key2 = _value.attachable.attachedID;
				if (temp_tosave.attachable == null) {
					if (temp_tosave.P == null)
						temp_tosave.P = temp_tosave.GetComponent<pickupable> ();
					if (temp_tosave.P != null) {
						temp_tosave.attachable = temp_tosave.gameObject.AddComponent<attachablescript> ();
						temp_tosave.P.attach = temp_tosave.attachable;
						temp_tosave.attachable.tosave = temp_tosave;
						temp_tosave.attachable.useColliderAttachPoint = true;
						temp_tosave.attachable.lockRotation = true;
						temp_tosave.attachable.parentAtAttach = true;
						temp_tosave.attachable.C = new List<Collider> ();
						for (int i = 0; i < temp_tosave.P.cols.Length; i++) {
							temp_tosave.attachable.C.Add (temp_tosave.P.cols [i].GetComponent<Collider> ());
						}
					}
				}

				// Items with an attachgrip take a separate path. The target is spawned or loaded
				// first, and the grip's target fields and attach position are then set without
				// checking the saved attached flag.
				if (temp_tosave.attachgrip != null) {
					//load target if not loaded
					if (!toSaveStuff.ContainsKey (_key2)) {
						if (data.nearStuff.ContainsKey (_key2)) {
							LoadStuff (
								InitAfterSpawn(SpawnItem (data.nearStuff[_key2], _key2),_key2), 
								data.nearStuff [_key2],
								_key2
							);
							Debug.Log ("Spawned parent from attachgrip: " + toSaveStuff [_key2].gameObject.name, toSaveStuff [_key2].gameObject);
						} else if (data.farStuff.ContainsKey (_key2)) {
							LoadStuff (
								InitAfterSpawn(SpawnItem (data.farStuff[_key2], _key2),_key2), 
								data.farStuff [_key2],
								_key2
							);
							Debug.Log ("Spawned parent from attachgrip: " + toSaveStuff [_key2].gameObject.name, toSaveStuff [_key2].gameObject);
						}
					} else {
						Debug.Log ("attachgrip parent exists: " + toSaveStuff [_key2].gameObject.name, toSaveStuff [_key2].gameObject);
						// For a target that exists but is not loaded, farStuff and then nearStuff
						// are tried. Once the first call sets loaded, the second returns at its
						// loaded check.
						if (!toSaveStuff [_key2].loaded) {
							if (data.farStuff.ContainsKey (_key2)) {
								LoadStuff (
								toSaveStuff [_key2],
									data.farStuff [_key2],
									_key2
								);
							}
							if (data.nearStuff.ContainsKey (_key2)) {
								LoadStuff (
								toSaveStuff [_key2],
									data.nearStuff [_key2],
									_key2
								);
							}
						}
					}
					if (toSaveStuff.ContainsKey (_key2)) {
						Debug.Log ("attachable loaded");
						temp_tosave.attachgrip.targetTosave = toSaveStuff [_key2];
						temp_tosave.attachgrip.hasColliderOrTarget = _value.attachable.hasColliderOrTarget;
						temp_tosave.attachgrip.colliderOrTarget = _value.attachable.colliderOrTarget;
						temp_tosave.attachgrip.colliderOrTargetId = _value.attachable.colliderOrTargetID;
						temp_tosave.attachgrip.targetAttachPos = new Vector3 (_value.attachable.pos [0], _value.attachable.pos [1], _value.attachable.pos [2]);
					} else {
						Debug.Log ("CLOG !toSaveStuff.ContainsKey(" + _key2.ToString() + "), attachgrip!=null");
					}
				} else {
					// Ordinary attachables are restored only when the save marked them attached,
					// so the pos array is known to be present.
					if (temp_tosave.attachable != null && _value.attachable.attached) {
						_key2 = _value.attachable.attachedID;
						//load target if not loaded
						if (!toSaveStuff.ContainsKey (_value.attachable.attachedID)) {
							if (data.nearStuff.ContainsKey (_key2)) {
								LoadStuff (
									InitAfterSpawn(SpawnItem (data.nearStuff[_key2], _key2),_key2),
									data.nearStuff [_key2],
									_key2
								);
							} else if (data.farStuff.ContainsKey (_key2)) {
								LoadStuff (
									InitAfterSpawn(SpawnItem (data.farStuff[_key2], _key2),_key2),
									data.farStuff [_key2],
									_key2
								);
							}
						} else if (!toSaveStuff [_key2].loaded) {
							// fixStackoverflow breaks cycles where items load each other. If a
							// target is already being loaded through this path, the current call
							// returns. That return leaves LoadStuff entirely, so this call skips
							// the later sections and the final loaded flag.
							if (toSaveStuff [_key2].fixStackoverflow)
								return;
							toSaveStuff [_key2].fixStackoverflow = true;
							if (data.farStuff.ContainsKey (_key2)) {
								LoadStuff (
									toSaveStuff [_key2],
									data.farStuff [_key2],
									_key2
								);
							}
							if (data.nearStuff.ContainsKey (_key2)) {
								LoadStuff (
									toSaveStuff [_key2],
									data.nearStuff [_key2],
									_key2
								);
							}
						}

						if (toSaveStuff.ContainsKey (_key2)) {
							temp_tosave.attachable.targetTosave = toSaveStuff [_key2];
							temp_tosave.attachable.hasColliderOrTarget = _value.attachable.hasColliderOrTarget;
							temp_tosave.attachable.colliderOrTarget = _value.attachable.colliderOrTarget;
							temp_tosave.attachable.colliderOrTargetId = _value.attachable.colliderOrTargetID;
							// Load receives the stored local attach point after the target and
							// collider fields have been set.
							temp_tosave.attachable.Load (new Vector3 (_value.attachable.pos [0], _value.attachable.pos [1], _value.attachable.pos [2]));
						} else {
							Debug.Log ("CLOG !toSaveStuff.ContainsKey(" + _key2.ToString() + "), attachgrip=null");
						}
					}
				}

			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error attachablescript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//nyulscript
		try {
			if (temp_tosave.nyul != null && _value.nyul != null) {
				// started is cleared before size and health are applied. Lost ears, lost eyes and
				// death are then replayed through the same calls the live game uses.
				temp_tosave.nyul.started = false;
				temp_tosave.nyul.SetBasedOnSize (_value.nyul.size);
				temp_tosave.nyul.SetHealth (_value.nyul.hp);
				if(!_value.nyul.hasEars)
					temp_tosave.nyul.senses.LooseEars ();
				if(!_value.nyul.hasEyes)
					temp_tosave.nyul.senses.LooseEyes ();
				if(!_value.nyul.alive)
					temp_tosave.nyul.AI.StartDie ();
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error nyulscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//ragdollposscript
		try {
			if (temp_tosave.ragdollPos != null && _value.ragdollpos != null) {
				// LoadData receives the saved child transforms, and UpdPos runs after them.
				temp_tosave.ragdollPos.LoadData (_value.ragdollpos.childs);
				temp_tosave.ragdollPos.UpdPos ();
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error ragdollposscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//buildingscript
		if (temp_tosave.building != null)
			temp_tosave.building.FStart(2);

		//busdoorscript
		try {
			if (temp_tosave.busdoorscript != null && _value.busdoorscript != null) {
				for (int i = 0; i < temp_tosave.busdoorscript.doors.Length && i < _value.busdoorscript.Bopened.Length; i++) {
					temp_tosave.busdoorscript.doors [i].Bopened = _value.busdoorscript.Bopened [i];
					temp_tosave.busdoorscript.doors [i].Bsigned = _value.busdoorscript.Bsigned [i];
					// Both change flags are raised for each restored door before Refresh is called
					// on that door.
					temp_tosave.busdoorscript.changed = true;
					temp_tosave.busdoorscript.changed2 = true;
					temp_tosave.busdoorscript.Refresh (temp_tosave.busdoorscript.doors [i]);
				}
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error busdoorscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//colorscript
		try {
			if (temp_tosave.colors != null && _value.colors != null) {
				for (int i = 0; i < temp_tosave.colors.Length; i++) {
					for (int j = 0; j < _value.colors.Length; j++) {
						temp_tosave.colors [i].color = new Color (_value.colors [i].c [0], _value.colors [i].c [1], _value.colors [i].c [2], 1f);
						temp_tosave.colors [i].set = true;
					}
				}
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error colorscript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//slideOnColliderScript
		try {
			// Only a saved disabled state is replayed; a saved enabled state leaves the prefab's
			// setting as it is.
			if (temp_tosave.slideOnCollider != null && _value.slideOnCollider != null && _value.slideOnCollider.disabled)
				temp_tosave.slideOnCollider.Disable ();
		} catch (Exception e) {
			Debug.Log ("CLOG Error slideOnColliderScript load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		//rendszam 
		try {
			if (temp_tosave.rendszam != null && _value.rendszam != null) {
				temp_tosave.rendszam.Same (_value.rendszam.S);
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error rendszam load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		try {
			if (temp_tosave.randoms != null && _value.randoms != null) {
				for (int i = 0; i < temp_tosave.randoms.Length && i < _value.randoms.Length; i++) {
					temp_tosave.randoms [i].rtipus = _value.randoms [i].tipus;
					// started is false while Refresh runs with the restored rtipus, then set back
					// to true.
					temp_tosave.randoms [i].started = false;
					temp_tosave.randoms [i].Refresh ();
					temp_tosave.randoms [i].started = true;
				}
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error randomTypes load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		try {
			if (temp_tosave.door_rots != null && _value.door_rots != null) {
				for (int i = 0; i < temp_tosave.door_rots.Length && i < _value.door_rots.Length; i++) {
					// input receives the saved state as well, before Refresh runs.
					temp_tosave.door_rots[i].state=temp_tosave.door_rots[i].input=_value.door_rots[i].state;
					temp_tosave.door_rots [i].Refresh ();
				}
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error door_rots load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		try {
			if (temp_tosave.ginlamp != null && _value.ginlamp != null) {
				temp_tosave.ginlamp.value = _value.ginlamp.value;
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error ginlamp load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		try {
			if (temp_tosave.wear != null && _value.wear != null) {
				temp_tosave.wear.player = _value.wear.player;
				// A positive saved player value makes the player Wear the item through P.
				if (temp_tosave.wear.player > 0)
					mainscript.M.player.Wear (temp_tosave.P);
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error wear load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		try {
			if (temp_tosave.food != null && _value.food != null) {
				temp_tosave.food.ateOnce = _value.food.ateOnce;
				temp_tosave.food.hp = _value.food.hp;
				temp_tosave.food.index = _value.food.index;
				// UpdParts(false) runs after ateOnce, hp and index are set; ember.Up is called
				// only for food that was already eaten once and has an ember.
				temp_tosave.food.UpdParts (false);
				if (temp_tosave.food.ateOnce) {
					if (temp_tosave.food.ember != null) {
						Debug.Log ("temp_tosave.food.ember.Up()");
						temp_tosave.food.ember.Up ();
					}
				}
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error food load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		try {
			if (temp_tosave.outfit != null && _value.outfit != null) {
				temp_tosave.outfit.selectedCharacter = _value.outfit.selectedCharacter;
				// Only the selected character's segments are restored, up to the shorter of the
				// live and saved counts, with alpha forced to 1.
				for (int i = 0; i < temp_tosave.outfit.characters [temp_tosave.outfit.selectedCharacter].ch.segments.Length && i < _value.outfit.segments.Length; i++) {
					temp_tosave.outfit.characters [temp_tosave.outfit.selectedCharacter].ch.segments [i].BEnabled = _value.outfit.segments [i].enabled;
					temp_tosave.outfit.characters [temp_tosave.outfit.selectedCharacter].ch.segments [i].Ccolor = new Color (_value.outfit.segments [i].r, _value.outfit.segments [i].g, _value.outfit.segments [i].b, 1f);
				}
				temp_tosave.outfit.Refresh (false);
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error (Ragdol) Outfit load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		try {
			if (temp_tosave.randomScales != null && _value.randomScales != null) {
				for (int i = 0; i < temp_tosave.randomScales.Length && i < _value.randomScales.Length; i++) {
					// The inner bound uses the saved x array length. y and z are indexed the same
					// way, matching how AddToStuff writes all three at one length.
					for (int j = 0; j < temp_tosave.randomScales [i].scales.Length && j < _value.randomScales [i].x.Length; j++) {
						temp_tosave.randomScales [i].scales [j].scale.x = _value.randomScales [i].x [j];
						temp_tosave.randomScales [i].scales [j].scale.y = _value.randomScales [i].y [j];
						temp_tosave.randomScales [i].scales [j].scale.z = _value.randomScales [i].z [j];
					}
					// loaded is set on each random-scale entry before its Refresh.
					temp_tosave.randomScales [i].loaded = true;
					temp_tosave.randomScales [i].Refresh ();
				}
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error randomScales load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		try {
			if (temp_tosave.painting != null && _value.painting != null) {
				// painting and npc are restored by their save objects through SetTosave, passing
				// the live field by ref.
				_value.painting.SetTosave (ref temp_tosave.painting);
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error painting load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		try {
			if (temp_tosave.npc != null && _value.newai != null) {
				_value.newai.SetTosave (ref temp_tosave.npc);
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error newai load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		try {
			// For a physics lock, the parent item is spawned or loaded like an attach target, with
			// the same fixStackoverflow guard and early return. Then the lock at phyLockID in the
			// parent's physlocks locks this item's P.
			if (_value.isPhyslocked) {
				temp_tosave.P.isPhyslocked = _value.isPhyslocked;
				temp_tosave.P.physLockID = _value.phyLockID;
				temp_tosave.P.physLockParentID = _value.phyLockParentID;
				_key2 = _value.phyLockParentID;
				if (!toSaveStuff.ContainsKey (_key2)) {
					if (data.nearStuff.ContainsKey (_key2)) {
						LoadStuff (
							InitAfterSpawn(SpawnItem (data.nearStuff[_key2], _key2),_key2), 
							data.nearStuff [_key2],
							_key2
						);
					} else if (data.farStuff.ContainsKey (_key2)) {
						LoadStuff (
							InitAfterSpawn(SpawnItem (data.farStuff[_key2], _key2),_key2), 
							data.farStuff [_key2],
							_key2
						);
					}
				} else if (!toSaveStuff [_key2].loaded) {
					if (toSaveStuff [_key2].fixStackoverflow)
						return;
					toSaveStuff [_key2].fixStackoverflow = true;
					if (data.farStuff.ContainsKey (_key2)) {
						LoadStuff (
							toSaveStuff [_key2],
							data.farStuff [_key2],
							_key2
						);
					}
					if (data.nearStuff.ContainsKey (_key2)) {
						LoadStuff (
							toSaveStuff [_key2],
							data.nearStuff [_key2],
							_key2
						);
					}
				}
				// The range check on physlocks means a stale or negative phyLockID only logs
				// instead of indexing out of bounds.
				if (toSaveStuff.ContainsKey (_key2) && toSaveStuff [_key2].physlocks != null && _value.phyLockID >= 0 && _value.phyLockID < toSaveStuff [_key2].physlocks.Length)
					toSaveStuff [_key2].physlocks [_value.phyLockID].Lock (temp_tosave.P, true);
				else
					Debug.Log ("PhysLock Load ERROR, no item or out of range: "+temp_tosave.gameObject.name);
			}
		} catch (Exception e) {
			Debug.Log ("CLOG Error Physics Lock load " + temp_tosave.gameObject.name + "\n" + e.Message);
		}

		//pickupable inventory
		try {
			if (temp_tosave.P != null) {

				// inIninventory is stored 1-based, with 0 meaning not stored. A value of 3
				// switches to inventory 2, picks the item up there, then switches back to the
				// saved selectedInventory.
				if (_value.inIninventory > 0) {
					Debug.Log ("stored: " + temp_tosave.gameObject.name + " in " + _value.inIninventory, temp_tosave.gameObject);

					mainscript.M.player.InvSwitchTo (_value.inIninventory - 1, true);
					mainscript.M.player.Pickup (temp_tosave.P);
					mainscript.M.player.InvSwitchTo (data.player.selectedInventory, true);
				}

				// The held item is matched by save id and picked up into the selected inventory.
				// If it was held in the right hand, RightHandGrip follows the pickup.
				if (data.player.heldItem) {
					if (_key == data.player.heldItemID) {
						Debug.Log ("hold: " + temp_tosave.gameObject.name + " in " + data.player.selectedInventory, temp_tosave.gameObject);
						mainscript.M.player.InvSwitchTo (data.player.selectedInventory, true);
						mainscript.M.player.Pickup (temp_tosave.P);
						if (data.player.heldItemRightHand) {
							Debug.Log ("hold righthand");
							mainscript.M.player.RightHandGrip ();
						}
					}
				}
			}

		} catch (Exception e) {
			Debug.Log ("CLOG Error inventory load "+temp_tosave.gameObject.name+"\n" +e.Message);
		}

		// buried and loaded are written after every section, including sections whose exceptions
		// were caught above.
		temp_tosave.buried = _value.buried;
		temp_tosave.loaded = true;
	}

	void Awake(){
		// Exposes this instance to other code as savedatascript.d.
		d = this;
	}

	/// <summary>
	/// Copies date, seed, version and car values into both properties and data.properties. driven
	/// moves the other way, from properties into data.
	/// </summary>
	public void RefreshProperties(){
		properties.date = data.properties.date = DateTime.Now.ToString ("yyyy.MM.dd. HH:mm");
		properties.seed = data.properties.seed = mainscript.M.seed;
		properties.version = data.properties.version = Application.version;
		data.properties.startCar = properties.startCar = (int)mainscript.M.StartCar;
		data.properties.currentCar = properties.currentCar = (int)mainscript.M.currentCar;
		data.properties.driven = properties.driven;
	}

	/// <summary>
	/// Captures the running game into data ahead of writing a save. World offsets, player state and
	/// sandstorms are copied, nearStuff is rebuilt from the registered items, and each building
	/// refreshes its memory. farStuff is left unchanged.
	/// </summary>
	public void RefreshData(){
		data.time = mainscript.M.napszak.t;

		// Both world offsets are kept as doubles, so the relative item positions can be turned
		// back into world space at full precision.
		data.worldPosX = mainscript.M.mainWorld.coord.x;
		data.worldPosY = mainscript.M.mainWorld.coord.y;
		data.worldPosZ = mainscript.M.mainWorld.coord.z;

		data.worldMainRoadPosX = mainscript.M.mainRoadWorld.coord.x;
		data.worldMainRoadPosY = mainscript.M.mainRoadWorld.coord.y;
		data.worldMainRoadPosZ = mainscript.M.mainRoadWorld.coord.z;

		data.player.posX = mainscript.M.player.transform.position.x;
		data.player.posY = mainscript.M.player.transform.position.y;
		data.player.posZ = mainscript.M.player.transform.position.z;
		data.player.FxRot = mainscript.M.player.FxRot;
		data.player.FyRot = mainscript.M.player.FyRot;
		data.player.rotY = mainscript.M.player.transform.eulerAngles.y;
		data.player.duck = mainscript.M.player.duckValue;
		// Stores how long ago sleep ended rather than the raw value, since Time.time starts again
		// from zero in a new session. Example: Time.time 500 and sleepEndTime 380 store 120;
		// loading at Time.time 10 sets sleepEndTime to -110, which is again 120 in the past.
		data.player.sleep = Time.time - mainscript.M.sleepEndTime;
		data.player.selectedInventory = mainscript.M.player.selectedInv;
		// A pickupable in the hand counts as right-handed and a picked-up one as not; with
		// neither, heldItem is cleared. If the object found has no tosaveitemscript, the previous
		// heldItem values remain.
		if (mainscript.M.player.inHandP != null) {
			if (mainscript.M.player.inHandP.GetComponent<tosaveitemscript> () != null) {
				data.player.heldItem = true;
				data.player.heldItemID = mainscript.M.player.inHandP.GetComponent<tosaveitemscript> ().idInSave;
				data.player.heldItemRightHand = true;
			}
		} else if (mainscript.M.player.pickedUp != null) {
			if (mainscript.M.player.pickedUp.GetComponent<tosaveitemscript> () != null) {
				data.player.heldItem = true;
				data.player.heldItemID = mainscript.M.player.pickedUp.GetComponent<tosaveitemscript> ().idInSave;
				data.player.heldItemRightHand = false;
			}
		} else
			data.player.heldItem = false;

		// Bladder fluids are stored as parallel amount and type arrays sized from the live list,
		// and are filled after the survival and hearing values below.
		data.player.bladderFluidAmounts = new float[mainscript.M.player.bladder.F.fluids.Count];
		data.player.bladderFluidTypes = new int[data.player.bladderFluidAmounts.Length];

		data.player.hp = mainscript.M.player.survival.hp;
		data.player.food = mainscript.M.player.survival.food;
		data.player.water = mainscript.M.player.survival.water;
		data.player.shit = mainscript.M.player.survival.shit;
		data.player.toDrink = mainscript.M.player.survival.toDrink;
		data.player.toEat = mainscript.M.player.survival.toEat;
		data.player.toHp = mainscript.M.player.survival.toHp;
		data.player.toShit = mainscript.M.player.survival.toShit;

		data.player.hearing = mainscript.M.player.hearing;
		data.player.earRinging = mainscript.M.player.earRinging;
		data.player.earRingingTarget = mainscript.M.player.earRingingTarget;
		data.player.earRingDir = mainscript.M.player.earRingDir;

		for (int i = 0; i < data.player.bladderFluidAmounts.Length; i++) {
			data.player.bladderFluidAmounts [i] = mainscript.M.player.bladder.F.fluids [i].amount;
			data.player.bladderFluidTypes [i] = (int)mainscript.M.player.bladder.F.fluids [i].type;
		}

		// Sitting is saved only when a seat owner exists. sitSeatIndex is the position of the
		// current seat in toSeat.seats, and ends up equal to seats.Length if no element matches.
		data.player.sit = mainscript.M.player.Bsitting && mainscript.M.player.toSeat != null;
		if (data.player.sit) {
		
			data.player.sitMainObj = mainscript.M.player.toSeat.idInSave;
			int j = 0;
			for (j = 0; j < mainscript.M.player.toSeat.seats.Length; j++) {
				if (mainscript.M.player.toSeat.seats [j] == mainscript.M.player.seat)
					break;
			}
			data.player.sitSeatIndex = j;
		}

		// Cleared first because AddToStuff never overwrites an existing key; without this, records
		// from the previous save would survive.
		data.nearStuff.Clear ();

		foreach (KeyValuePair<int,tosaveitemscript> item in toSaveStuff) {
			// Refresh runs on each item before its snapshot is taken.
			item.Value.Refresh ();
			AddToStuff (item.Value, data.nearStuff);
		}

		data.lastPlacedRoadIndex = mainRoadScript.lastPlacedRoad;

		foreach (var building in buildings) {
			building.RefreshMemory ();
		}

		// lastTime is saved relative to Time.time and restored by adding the new Time.time;
		// nextTime is saved unchanged.
		data.sandstormLastTime = mainscript.M.sandStormSpawn.lastTime - Time.time;
		data.sandstormNextTime = mainscript.M.sandStormSpawn.nextTime;
		data.sandstorms = new save_sandstorm[mainscript.M.napszak.sandStorms.Count];
		for (int i = 0; i < data.sandstorms.Length; i++) {
			data.sandstorms [i] = new save_sandstorm ();
			data.sandstorms [i].transform = new posrot ();
			data.sandstorms [i].transform.pos.x = mainscript.M.napszak.sandStorms [i].transform.position.x;
			data.sandstorms [i].transform.pos.y = mainscript.M.napszak.sandStorms [i].transform.position.y;
			data.sandstorms [i].transform.pos.z = mainscript.M.napszak.sandStorms [i].transform.position.z;
			data.sandstorms [i].transform.rot.x = mainscript.M.napszak.sandStorms [i].transform.eulerAngles.x;
			data.sandstorms [i].transform.rot.y = mainscript.M.napszak.sandStorms [i].transform.eulerAngles.y;
			data.sandstorms [i].transform.rot.z = mainscript.M.napszak.sandStorms [i].transform.eulerAngles.z;
			data.sandstorms [i].prefabid = mainscript.M.napszak.sandStorms [i].prefabid;
			data.sandstorms [i].life = mainscript.M.napszak.sandStorms [i].life;
			data.sandstorms [i].size = mainscript.M.napszak.sandStorms [i].size;
			data.sandstorms [i].xdir = mainscript.M.napszak.sandStorms [i].xdir;
			data.sandstorms [i].ydir = mainscript.M.napszak.sandStorms [i].ydir;
			data.sandstorms [i].speed = mainscript.M.napszak.sandStorms [i].speed;
		}

		Debug.Log ("SAVE");
		Debug.Log ("FarStuff.Count: " + data.farStuff.Count);
		Debug.Log ("NearStuff.Count: " + data.nearStuff.Count);
	}

	/// <summary>
	/// Drops the nearStuff records built by RefreshData; farStuff is kept.
	/// </summary>
	public void PostSave(){
		data.nearStuff.Clear ();
	}

	/// <summary>
	/// Applies a loaded data record to the running game. Building keys are re-gridded if the
	/// versions differ; then properties, time, world offsets, the player, the farStuff chunk index
	/// and sandstorms are restored, and mainscript.M.loaded is set last. The only item spawned here
	/// is the one the player sits in.
	/// </summary>
	public void SetDataFromSave(){
		Debug.Log ("LOAD");
		Debug.Log ("FarStuff.Count: " + data.farStuff.Count);
		Debug.Log ("NearStuff.Count: " + data.nearStuff.Count);

		// Each building dictionary is re-keyed onto a buildingRounding grid. Math.Round rounds
		// halves to even: with 20, a coordinate of 30 (1.5 steps) becomes 40, and so does 50 (2.5
		// steps). When two keys land on the same cell, the one enumerated later replaces the
		// earlier one.
		if (properties.version != Application.version) {
			try{
				Debug.Log ("Rounding Building IDs");
				Dictionary<doublecoord, save_building> tempdict = new Dictionary<doublecoord, save_building> ();
				foreach (var item in data.BuildingsRoad) {
					doublecoord coord = item.Key;
					coord.x=Math.Round (coord.x/buildingRounding)*buildingRounding;
					coord.y=Math.Round (coord.y/buildingRounding)*buildingRounding;
					coord.z=Math.Round (coord.z/buildingRounding)*buildingRounding;
					if (tempdict.ContainsKey (coord))
						tempdict.Remove (coord);
					// Values go through a new save_building via Refresh into the temporary
					// dictionary, and again on the way back. The source is cleared only after its
					// whole pass succeeds, so an exception leaves the dictionary being processed
					// and those after it unchanged.
					tempdict.Add (coord, new save_building ().Refresh (item.Value));
				}
				data.BuildingsRoad.Clear ();
				foreach (var item in tempdict) {
					data.BuildingsRoad.Add (item.Key, new save_building().Refresh (item.Value));
				}

				tempdict.Clear ();

				foreach (var item in data.BuildingsDesert) {
					doublecoord coord = item.Key;
					coord.x=Math.Round (coord.x/buildingRounding)*buildingRounding;
					coord.y=Math.Round (coord.y/buildingRounding)*buildingRounding;
					coord.z=Math.Round (coord.z/buildingRounding)*buildingRounding;
					if (tempdict.ContainsKey (coord))
						tempdict.Remove (coord);
					tempdict.Add (coord, new save_building().Refresh (item.Value));
				}
				data.BuildingsDesert.Clear ();
				foreach (var item in tempdict) {
					data.BuildingsDesert.Add (item.Key, new save_building().Refresh (item.Value));
				}

				tempdict.Clear ();
						
				foreach (var item in data.BuildingsWithToSaveScript) {
					doublecoord coord = item.Key;
					coord.x=Math.Round (coord.x/buildingRounding)*buildingRounding;
					coord.y=Math.Round (coord.y/buildingRounding)*buildingRounding;
					coord.z=Math.Round (coord.z/buildingRounding)*buildingRounding;
					if (tempdict.ContainsKey (coord))
						tempdict.Remove (coord);
					tempdict.Add (coord, new save_building().Refresh (item.Value));
				}
				data.BuildingsWithToSaveScript.Clear ();
				foreach (var item in tempdict) {
					data.BuildingsWithToSaveScript.Add (item.Key, new save_building().Refresh (item.Value));
				}

				tempdict.Clear ();

			}catch(Exception e){
				Debug.Log ("Failed Rounding Building IDs, cause: "+e);
			}
		}else{
			Debug.Log ("Version Same ("+properties.version+") not Rounding Building IDs");
		}

		properties.date = data.properties.date;
		properties.seed = data.properties.seed;
		properties.driven = data.properties.driven;
		properties.startCar = data.properties.startCar;
		properties.currentCar = data.properties.currentCar;

		mainscript.M.napszak.SetStartTime (data.time);
		// Both the transform positions and the double coord fields are set. The positions are cast
		// to float, while coord keeps the full doubles that relative item positions are measured
		// from.
		mainscript.M.mainWorld.transform.position = new Vector3 ((float)data.worldPosX, (float)data.worldPosY, (float)data.worldPosZ);
		mainscript.M.mainWorld.coord.x = data.worldPosX;
		mainscript.M.mainWorld.coord.y = data.worldPosY;
		mainscript.M.mainWorld.coord.z = data.worldPosZ;

		mainscript.M.mainRoadWorld.transform.position = new Vector3 ((float)data.worldMainRoadPosX, (float)data.worldMainRoadPosY, (float)data.worldMainRoadPosZ);
		mainscript.M.mainRoadWorld.coord.x = data.worldMainRoadPosX;
		mainscript.M.mainRoadWorld.coord.y = data.worldMainRoadPosY;
		mainscript.M.mainRoadWorld.coord.z = data.worldMainRoadPosZ;

		if (data.player != null) {
			mainscript.M.player.transform.position = new Vector3 (data.player.posX, data.player.posY, data.player.posZ);
			mainscript.M.player.duckValue = data.player.duck;
			// Reverses the elapsed-time encoding from RefreshData, so sleep ended the same number
			// of seconds ago.
			mainscript.M.sleepEndTime = Time.time - data.player.sleep;
			mainscript.M.player.transform.rotation = Quaternion.Euler (0f, data.player.rotY, 0f);
			mainscript.M.player.FxRot = data.player.FxRot;
			mainscript.M.player.FyRot = data.player.FyRot;
			mainscript.M.player.InvSwitchTo (data.player.selectedInventory);
			mainscript.M.player.bladder.F.fluids.Clear ();
			// The bladder is cleared and refilled from the parallel arrays before Upd(false) runs.
			for (int i = 0; i < data.player.bladderFluidAmounts.Length; i++) {
				mainscript.M.player.bladder.F.fluids.Add (
					new mainscript.fluid (
						(mainscript.fluidenum)data.player.bladderFluidTypes [i],
						data.player.bladderFluidAmounts [i]
					)
				);
			}
			mainscript.M.player.bladder.Upd (false);
			mainscript.M.player.survival.hp = data.player.hp;
			// A save made at zero or negative hp loads with maxHp instead.
			if (mainscript.M.player.survival.hp <= 0f)
				mainscript.M.player.survival.hp = mainscript.M.player.survival.maxHp;
			mainscript.M.player.survival.food = data.player.food;
			mainscript.M.player.survival.water = data.player.water;
			mainscript.M.player.survival.shit = data.player.shit;
			// UpdBlood runs after hp, food, water and shit are set, and before the to* values are
			// set.
			mainscript.M.player.survival.UpdBlood ();
			mainscript.M.player.survival.toDrink = data.player.toDrink;
			mainscript.M.player.survival.toEat = data.player.toEat;
			mainscript.M.player.survival.toHp = data.player.toHp;
			mainscript.M.player.survival.toShit = data.player.toShit;

			mainscript.M.player.hearing = data.player.hearing;
			mainscript.M.player.earRinging = data.player.earRinging;
			mainscript.M.player.earRingingTarget = data.player.earRingingTarget;
			mainscript.M.player.earRingDir = data.player.earRingDir;

			// The seat owner is spawned from its record if it is not live yet, then the player
			// gets into the seat at the saved index. nearStuff and farStuff are checked
			// independently here.
			if (data.player.sit) {
				if (!toSaveStuff.ContainsKey (data.player.sitMainObj)) {
					if (data.nearStuff.ContainsKey (data.player.sitMainObj)) {
						LoadStuff (
							InitAfterSpawn(SpawnItem (data.nearStuff[data.player.sitMainObj], data.player.sitMainObj),data.player.sitMainObj),
							data.nearStuff [data.player.sitMainObj],
							data.player.sitMainObj
						);
					}
					if (data.farStuff.ContainsKey (data.player.sitMainObj)) {
						LoadStuff (
							InitAfterSpawn(SpawnItem (data.farStuff[data.player.sitMainObj], data.player.sitMainObj),data.player.sitMainObj),
							data.farStuff [data.player.sitMainObj],
							data.player.sitMainObj
						);
					}
				}
				if (toSaveStuff.ContainsKey (data.player.sitMainObj)) {
					mainscript.M.player.GetIn (toSaveStuff [data.player.sitMainObj].seats [data.player.sitSeatIndex]);
				} else {
					Debug.Log("Load: cant sit: !ContainsKey");
				}
			} else {
				Debug.Log("Load: !Player Sit");
			}
		}

		// farStuff positions are already relative to mainWorld.coord, which was restored above, so
		// the double AddToChunk overload is used directly.
		foreach (KeyValuePair<int,save_prefab> item in data.farStuff) {
			AddToChunk (item.Value.transform.pos.x, item.Value.transform.pos.z, item.Key);
		}

		mainscript.M.sandStormSpawn.lastTime = Time.time + data.sandstormLastTime;
		mainscript.M.sandStormSpawn.nextTime = data.sandstormNextTime;
		// Each saved storm is instantiated from itemdatabase.d.storms by prefabid with its stored
		// transform, marked started, and given its saved size, life, direction and speed.
		if (data.sandstorms != null && data.sandstorms.Length > 0) {
			for (int i = 0; i < data.sandstorms.Length; i++) {
				tempCurrentStorm = ((GameObject)Instantiate (
					itemdatabase.d.storms [data.sandstorms [i].prefabid],
					new Vector3 ((float)data.sandstorms [i].transform.pos.x, (float)data.sandstorms [i].transform.pos.y, (float)data.sandstorms [i].transform.pos.z),
					Quaternion.Euler (data.sandstorms [i].transform.rot.x, data.sandstorms [i].transform.rot.y, data.sandstorms [i].transform.rot.z))).GetComponent<sandstormscript> ();
				tempCurrentStorm.started = true;
				tempCurrentStorm.size = data.sandstorms [i].size;
				tempCurrentStorm.life = data.sandstorms [i].life;
				tempCurrentStorm.xdir = data.sandstorms [i].xdir;
				tempCurrentStorm.ydir = data.sandstorms [i].ydir;
				tempCurrentStorm.speed = data.sandstorms [i].speed;
			}
		}

		mainscript.M.loaded = true;
	}

	/// <summary>
	/// Turns a stored relative position back into world space by adding mainWorld.coord, then casts
	/// each sum to float.
	/// </summary>
	public GameObject SpawnItem(save_prefab _value, int _key){
		tempPos=new Vector3(
			(float)(mainscript.M.mainWorld.coord.x + _value.transform.pos.x),
			(float)(mainscript.M.mainWorld.coord.y + _value.transform.pos.y),
			(float)(mainscript.M.mainWorld.coord.z + _value.transform.pos.z)
		);
		return SpawnItem (_value, tempPos, _key);
	}

	/// <summary>
	/// _tipus 0 selects BuildingsRoad, 1 selects BuildingsDesert and 2 selects
	/// BuildingsWithToSaveScript; any other value is ignored.
	/// </summary>
	public void AddOrRefreshBuilding(buildingscript _building, int _tipus){
		switch (_tipus) {
		case 0:
			AddOrRefreshBuilding (_building, data.BuildingsRoad);
			break;
		case 1:
			AddOrRefreshBuilding (_building, data.BuildingsDesert);
			break;
		case 2:
			AddOrRefreshBuilding (_building, data.BuildingsWithToSaveScript);
			break;
		}
	}

	/// <summary>
	/// Entries are keyed by the building's pos. An entry is created on the first call, and its
	/// arrays are rebuilt from the live lists on every call. If creating the entry fails, the
	/// failure is logged and the call ends.
	/// </summary>
	public void AddOrRefreshBuilding(buildingscript _building, Dictionary<doublecoord, save_building> _dict){
		try{
			if (!_dict.ContainsKey (_building.pos))
				_dict.Add (_building.pos, new save_building ());
		}catch{
			Debug.Log ("CLOG Error AddOrRefreshBuilding() error");
			return;
		}
		_dict[_building.pos].pos = new doublecoord ();
		_dict[_building.pos].pos.x = _building.pos.x;
		_dict[_building.pos].itemsSpawned = _building.itemsSpawned;
		_dict[_building.pos].buttons=new save_flashlightscrip[_building.buttons.Count];
		// Each button is stored like a flashlight: its ON state plus one broken flag per lamp.
		for (int i = 0; i < _dict[_building.pos].buttons.Length; i++) {
			_dict[_building.pos].buttons [i] = new save_flashlightscrip ();
			_dict[_building.pos].buttons [i].ON = _building.buttons [i].ON;
			_dict[_building.pos].buttons [i].broken = new bool[_building.buttons [i].Lamps.Count];
			for (int j = 0; j < _dict[_building.pos].buttons[i].broken.Length; j++) {
				_dict[_building.pos].buttons [i].broken [j] = _building.buttons [i].Lamps [j].broken;
			}
		}
		_dict[_building.pos].doors=new save_usablescript[_building.doors.Count];
		for (int i = 0; i < _dict[_building.pos].doors.Length; i++) {
			_dict[_building.pos].doors [i] = new save_usablescript (_building.doors[i]);
		}
		_dict[_building.pos].valves=new save_tankcapscript[_building.valves.Count];
		for (int i = 0; i < _dict[_building.pos].valves.Length; i++) {
			_dict[_building.pos].valves [i] = new save_tankcapscript ();
			_dict[_building.pos].valves [i].valve = _building.valves [i].valve;
		}
		// Building tanks use the same parallel type and amount arrays as item tanks in AddToStuff.
		_dict[_building.pos].tanks= new save_tankscript[_building.tanks.Count];
		for (int i = 0; i < _dict[_building.pos].tanks.Length; i++) {
			_dict[_building.pos].tanks [i] = new save_tankscript ();
			int _count = _building.tanks [i].F.fluids.Count;
			_dict[_building.pos].tanks [i].amount = new float[_count];
			_dict[_building.pos].tanks [i].type = new int[_count];
			for (int j = 0; j < _count; j++) {
				_dict[_building.pos].tanks [i].type [j] = (int)_building.tanks [i].F.fluids [j].type;
				_dict[_building.pos].tanks [i].amount [j] = _building.tanks [i].F.fluids [j].amount;
			}
		}
		_dict[_building.pos].paintings=new save_painting[_building.paintings.Count];
		for (int i = 0; i < _dict[_building.pos].paintings.Length; i++) {
			_dict[_building.pos].paintings [i] = new save_painting (_building.paintings[i]);
		}
	}
}
