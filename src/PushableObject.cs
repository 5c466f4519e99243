/*
 * Base for pushable entities whose state is recorded per time step in a 100-slot array indexed by
 * GameManager.Timecrunch.currentTime. Each slot holds a cell and one of four statuses: inactive,
 * active, pitted or merged. Push, activate, deactivate, merge and pit overwrite every slot from a
 * given step to the end, so changing one step rewrites all later ones. AfterMove and AfterTime
 * check the other entities on the same cell and deactivate or merge this piece. The merge prefab
 * object is created or destroyed to match the Merged state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public abstract class PushableObject : EntityObject, IPushableObject, IBlocking {

	[NonSerialized]
	private State[] states = new State[100];
	private GameObject mergePiece;
	
	private struct State {
		public byte x;
		public byte y;
		private Opts opts;
	
		private enum Opts : byte { InActive, Active, Pitted, Merged }
		
		public void activate() {
			opts = Opts.Active;
		}

		public void deactivate() {
			opts = Opts.InActive;
		}

		public void merge() {
			opts = Opts.Merged;
		}

		public void pit() {
			opts = Opts.Pitted;
		}

		public bool IsDeactivated {
			get {
				return opts == Opts.InActive;
			}
		}

		public bool IsActive {
			get {
				return opts == Opts.Active;
			}
		}

		public bool InPit {
			get {
				return opts == Opts.Pitted;
			}
		}

		public bool Merged {
			get {
				return opts == Opts.Merged;
			}
		}
		
		public XY Location {
			get {
				return new XY(x,y);
			}
			set {
                // The byte casts keep only the low 8 bits, so coordinates outside 0–255 wrap.
                x = (byte)value.x;
                y = (byte)value.y;
			}
		}
	}
	
	/// <summary>
	/// Falls back to the serialized start cell when GameManager.Timecrunch is absent.
	/// </summary>
	public override XY Location {
		get {
			if (GameManager.Timecrunch) {
				return states[GameManager.Timecrunch.currentTime].Location;
			} 
			return new XY(x,y);
		}
	}
	
	public bool IsActive {
		get {
			return states[GameManager.Timecrunch.currentTime].IsActive;
		}
	}
	
	public bool Merged {
		get {
			return states[GameManager.Timecrunch.currentTime].Merged;
		}
	}

	
	public bool InPit {
		get {
			return states[GameManager.Timecrunch.currentTime].InPit;
		}
	}
	
	public XY locationAt(int time) {
		return states[time].Location;
	}

	public bool activeAt(int time) {
		return states[time].IsActive;
	}

	public bool deactivatedAt(int time) {
		return states[time].IsDeactivated;
	}

	/// <summary>
	/// Restores all 100 slots to the start cell and active, removes any merge piece and destroys
	/// the scene object.
	/// </summary>
	public override void ResetEntity() {
		for(int i = 0; i < 100; i++) {
			states[i].x = x;
			states[i].y = y;
			states[i].activate();
		}
		
		if (mergePiece) {
			Destroy(mergePiece);
			mergePiece = null;
		}
		ReleaseGameObjects();
	}

	public void activate(int time) {
		for (int i = time; i < 100; i++) {
			states[i].activate();
		}
	}

	public void deactivate(int time) {
		// The location is read at the current time, not at the time argument, and copied into
		// every later slot so the piece stays where it was.
		XY location = Location;
		for (int i = time; i < 100; i++) {
			states[i].deactivate();
			states[i].Location = location;			
		}
	}

	public void merge(int time) {
		XY location = Location;
		for (int i = time; i < 100; i++) {
			states[i].merge();
			states[i].Location = location;			
		}
	}
	
	public void pit(int time) {
		XY location = Location;
		for (int i = time; i < 100; i++) {
			states[i].pit();
			states[i].Location = location;			
		}			
	}

	public override void EndAnimation() {
		if (Merged && !mergePiece) {
			mergePiece = Instantiate<GameObject>(Piece.GetComponent<PushableControl>().mergePrefab);
			BoardController.BOARD.PlacePiece(mergePiece, Location);
			SoundPlayer player = mergePiece.GetComponent<SoundPlayer>();
			if (player) {
				player.QueueSound(0);
			}
		}
	}

	public override void TriggerAnimation() {
		if (!Merged && mergePiece) {
			Destroy(mergePiece);
			mergePiece = null;
		}
	}

	public virtual bool FillsPit {
		get { return false; }
	}

	public virtual bool Grounded {
		get { return true; }
	}

	/// <summary>
	/// Writes from the next step onward, so the current step's slot still holds the old cell.
	/// </summary>
	public virtual void Push(XY to) {
		int time = GameManager.Timecrunch.currentTime + 1;
		for (int i = time; i < 100; i++) {
			states[i].Location = to;
			states[i].activate();
		}
	}

	
	public bool pitted(int time) {
		return states[time].InPit;
	}


	public virtual bool blocking() {
		return IsActive || Merged;
	}

	public override bool killsOtisAt(XY pos) {
		// The non-short-circuit | evaluates both properties; the cell is lethal when this piece is
		// on pos and either active or merged.
		return Location.Equals(pos) && (IsActive|Merged);
	}

	public virtual bool pushable() {
		return IsActive;
	}

	public override void AfterMove() {
		int time = GameManager.Timecrunch.currentTime;
		// Pieces already deactivated at the previous step are left unchanged.
		if (deactivatedAt(time - 1)) {
			return;
		}
		XY pos = Location;
		List<EntityObject> entities = 
			GameManager.Timecrunch.level.entities.FindAll(e => e.Location.Equals(pos) && e != this);
		Pit pit = (Pit)entities.Find(e => e is Pit); 
		
		// A pit on the cell leaves this piece's state unchanged here.
		if (pit) {
			return;
		}

		// When nothing else shares the cell, a merged piece becomes active again from this step.
		if (entities.Count == 0) {
			if (Merged) {
				activate(time);
			}
		} else {
			// A lethal steam trap here deactivates this piece and every other pushable on the same
			// cell.
			if (entities.Find(o => o is SteamTrap && o.killsOtisAt(pos))) {
				deactivate(time);
				foreach (EntityObject e in entities) {
					if (e is PushableObject) {
						((PushableObject)e).deactivate(time);
					}
				}
			} else if (Grounded && entities.Find(o => o is Grinder && o.killsOtisAt(pos)) != null) {
				// Reached only when Grounded is true and a grinder here is lethal; Grounded is
				// virtual, so subclasses can exempt themselves.
				deactivate(time);
				foreach (EntityObject e in entities) {
					if (e is PushableObject) {
						((PushableObject)e).deactivate(time);
					}
				}
			} else if (entities.Find(o => o is PushableObject && o.killsOtisAt(pos)) != null) {
				// Reached when another active or merged pushable shares the cell.
				merge(time);
			}
		}
	}

	public override void AfterTime() {		
		int time = GameManager.Timecrunch.currentTime;
		XY pos = Location;
		List<EntityObject> entities = 
			GameManager.Timecrunch.level.entities.FindAll(e => e.Location.Equals(pos) && e != this);
		Pit pit = (Pit)entities.Find(e => e is Pit); 
		
		if (!pit) {
			if (entities.Find(o => o is SteamTrap && o.killsOtisAt(pos))) {
				deactivate(time);
			} else if (Grounded && entities.Find(o => o is Grinder && o.killsOtisAt(pos)) != null) {
				deactivate(time);
			} else if (entities.Find(o => o is PushableObject && o.killsOtisAt(pos)) != null) {
				merge(time);
			}
		}
		// Brings the merge piece object in line with Merged, without the sound that EndAnimation
		// plays.
		if (Merged) {
			if (!mergePiece) {
				mergePiece = Instantiate<GameObject>(Piece.GetComponent<PushableControl>().mergePrefab);
				BoardController.BOARD.PlacePiece(mergePiece, Location);
			}
		} else if (mergePiece) {
			Destroy(mergePiece);
			mergePiece = null;
		}
	}
}
