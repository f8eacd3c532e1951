/*
 * Draws a wireframe box of VectorLine segments around the level space and animates it. Update runs
 * the animations through flags set by the public methods: a colour fade of the grid and related
 * materials, and a random tumble of Pivot with an eased return to rest. ChangeCube keeps one fog
 * cube lit and fades the one before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;

public class LevelGridScript : MonoBehaviour {

	public Transform LevelSpace;
	public Transform Pivot;
	
	public Material GridMaterial;
	public Material BorderMaterial;
	public Material CreationMaterial;
	public Material CrystalMaterial;
	public Material CrystalParlyzMaterial;
	public Material CurrentGridCubeMaterial;
	public Material PreviousGridCubeMaterial;
	public Material DefaultGridCubeMaterial;

	List<Vector3> _gridPoints;
	GameObject _cube;
	List<GameObject> _cubes;
	List<GameObject> _previousCubes;
	
	bool _isChangingColor;
	float _colorDuration = 2.0f;
	Color _currentColor;
	Color _nextColor;
	float _colorProgress;
	
	Vector3 _rotationSpeed;
	bool _isRotating;
	
	bool _isEndedRotating;
	Quaternion _endRotation;
	float _tRotation;
	
	void Start () {
		// Half of LevelSpace's x scale is the spacing s, and each consecutive pair of points added
		// below forms one segment. With a scale of 10, s is 5 and the box spans x -10..10, y 0..20
		// and z -5..25.
		float sizeX = LevelSpace.localScale.x / 2.0f;
		
		_gridPoints = new List<Vector3>();
		
		for (int i = -1; i < 6; ++i) {
			_gridPoints.Add(new Vector3(-sizeX * 2.0f, 0.0f, i * sizeX));
			_gridPoints.Add(new Vector3(sizeX * 2.0f, 0.0f, i * sizeX));
			
			_gridPoints.Add(new Vector3(-sizeX * 2.0f, sizeX * 1.0f, i * sizeX));
			_gridPoints.Add(new Vector3(sizeX * 2.0f, sizeX * 1.0f, i * sizeX));
			
			_gridPoints.Add(new Vector3(-sizeX * 2.0f, sizeX * 2.0f, i * sizeX));
			_gridPoints.Add(new Vector3(sizeX * 2.0f, sizeX * 2.0f, i * sizeX));
			
			_gridPoints.Add(new Vector3(-sizeX * 2.0f, sizeX * 3.0f, i * sizeX));
			_gridPoints.Add(new Vector3(sizeX * 2.0f, sizeX * 3.0f, i * sizeX));
			
			_gridPoints.Add(new Vector3(-sizeX * 2.0f, sizeX * 4.0f, i * sizeX));
			_gridPoints.Add(new Vector3(sizeX * 2.0f, sizeX * 4.0f, i * sizeX));
		}
		
		for (int i = -1; i < 6; ++i) {
			_gridPoints.Add(new Vector3(-2.0f * sizeX, 0.0f, i * sizeX));
			_gridPoints.Add(new Vector3(-2.0f * sizeX, sizeX * 4.0f, i * sizeX));

			_gridPoints.Add(new Vector3(-1.0f * sizeX, 0.0f, i * sizeX));
			_gridPoints.Add(new Vector3(-1.0f * sizeX, sizeX * 4.0f, i * sizeX));
			
			_gridPoints.Add(new Vector3(0.0f, 0.0f, i * sizeX));
			_gridPoints.Add(new Vector3(0.0f, sizeX * 4.0f, i * sizeX));
			
			_gridPoints.Add(new Vector3(1.0f * sizeX, 0.0f, i * sizeX));
			_gridPoints.Add(new Vector3(1.0f * sizeX, sizeX * 4.0f, i * sizeX));
			
			_gridPoints.Add(new Vector3(2.0f * sizeX, 0.0f, i * sizeX));
			_gridPoints.Add(new Vector3(2.0f * sizeX, sizeX * 4.0f, i * sizeX));
		}
		
		// Adds 25 segments along z; with the 35 along x and the 35 vertical ones above, that makes
		// 95.
		for (int i = -2; i < 3; ++i) {
			_gridPoints.Add(new Vector3(sizeX * i, 0.0f, -sizeX));
			_gridPoints.Add(new Vector3(sizeX * i, 0.0f, sizeX * 5.0f));
			
			_gridPoints.Add(new Vector3(sizeX * i, sizeX * 1.0f, -sizeX));
			_gridPoints.Add(new Vector3(sizeX * i, sizeX * 1.0f, sizeX * 5.0f));
			
			_gridPoints.Add(new Vector3(sizeX * i, sizeX * 2.0f, -sizeX));
			_gridPoints.Add(new Vector3(sizeX * i, sizeX * 2.0f, sizeX * 5.0f));
			
			_gridPoints.Add(new Vector3(sizeX * i, sizeX * 3.0f, -sizeX));
			_gridPoints.Add(new Vector3(sizeX * i, sizeX * 3.0f, sizeX * 5.0f));
			
			_gridPoints.Add(new Vector3(sizeX * i, sizeX * 4.0f, -sizeX));
			_gridPoints.Add(new Vector3(sizeX * i, sizeX * 4.0f, sizeX * 5.0f));
		}
		
		VectorLine vectorLine;
		Vector3[] gridLine;
		
		int lineWidth = 0;
		
		if (GameHandler.Instance.IsAR) {
			lineWidth = 10;
		} else {
			lineWidth = 7;
		}

		// Each pair becomes its own VectorLine parented to this object; afterwards only the drawn
		// lines are used.
		for (int i = 0; i < _gridPoints.Count; i += 2) {	
			gridLine = new Vector3[] { _gridPoints[i], _gridPoints[i + 1] };
			
			vectorLine = new VectorLine("GridLine", gridLine, GridMaterial, lineWidth);
			vectorLine.vectorObject.transform.parent = transform;
			vectorLine.Draw3D();
		}
		
		_gridPoints.Clear();
	}

	void Update() {
		if (_isChangingColor) {
			// Colour is set before progress advances, so the last frame has progress at or past 1
			// and Lerp lands exactly on the target. The three tinted materials get alpha 0.5, and
			// the crystal is opaque.
			Color color = Color.Lerp(_currentColor, _nextColor, _colorProgress);
			
			GridMaterial.SetColor("_TintColor", color);
			BorderMaterial.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0.5f));
			CreationMaterial.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0.5f));
			CrystalParlyzMaterial.SetColor("_TintColor", new Color(color.r, color.g, color.b, 0.5f));
			CrystalMaterial.SetColor("_Color", new Color(color.r, color.g, color.b, 1.0f));

			if (_colorProgress < 1.0f) {
				_colorProgress += Time.deltaTime / _colorDuration;
			} else {
				_isChangingColor = false;
			}
		}
		
		if (_isRotating) {
			// Speeds are degrees per frame, not scaled by Time.deltaTime, so the tumble rate
			// follows the frame rate.
			Pivot.Rotate(Vector3.right, _rotationSpeed.x);
			Pivot.Rotate(Vector3.up, _rotationSpeed.y);
			Pivot.Rotate(Vector3.forward, _rotationSpeed.z);
		} else {
			if (_isEndedRotating) {
				// About 100 frames at 0.01 each. Once t reaches or passes 1, the next frame pins
				// it to exactly 1.0, so the equality test below ends the easing.
				if (_tRotation < 1.0f) {
					_tRotation += 0.01f;
				} else {
					_tRotation = 1.0f;
				}

				Pivot.localRotation = Quaternion.Slerp(_endRotation, Quaternion.identity, _tRotation);
				
				if (_tRotation == 1.0f) {
					_isEndedRotating = false;
				}
			}
		}
	}

	public void TurnFogOn(Color color) {
		foreach (GameObject cube in _cubes) {
			cube.GetComponent<GridCubeScript>().ChangeColors(color);
			cube.SetActive(true);
		}
	}
	
	public void TurnFogOff() {
		foreach (GameObject cube in _cubes) {
			cube.SetActive(false);
		}
	}

	public void TurnRotationOn(float maxSpeed) {
		// Range(0,2) yields 0 or 1, which picks a random sign for each axis. The magnitude runs
		// from 0.05 to maxSpeed, so with maxSpeed 0.5 an axis might get -0.3.
		_rotationSpeed = new Vector3(
			UnityEngine.Random.Range(0, 2) != 1 ? UnityEngine.Random.Range(-maxSpeed, -0.05f) : UnityEngine.Random.Range(0.05f, maxSpeed),
			UnityEngine.Random.Range(0, 2) != 1 ? UnityEngine.Random.Range(-maxSpeed, -0.05f) : UnityEngine.Random.Range(0.05f, maxSpeed),
			UnityEngine.Random.Range(0, 2) != 1 ? UnityEngine.Random.Range(-maxSpeed, -0.05f) : UnityEngine.Random.Range(0.05f, maxSpeed)
		);

		// Cancels any eased return in progress, so tumbling resumes from the current orientation.
		_isEndedRotating = false;
		_isRotating = true;
	}
	
	public void TurnRotationOff() {
		if (_isRotating) {
			_isRotating = false;
			_isEndedRotating = true;
			_tRotation = 0.0f;
			_endRotation = Pivot.localRotation;
		}
	}
	
	public void TurnRotationOffImmediately() {
		// Does nothing while an eased return is already running, because _isRotating is false by
		// then.
		if (_isRotating) {
			_isRotating = false;
			_isEndedRotating = false;
			Pivot.localRotation = Quaternion.identity;
		}
	}
	
	public void CreateGrid() {
	}
	
	public void ChangeCube(GameObject cube) {
		// The oldest entry is faded and dropped before the new cube is appended, so a list that
		// starts empty holds one cube. Re-entering the lit cube fades it here, but SetActive below
		// cancels that fade.
		if (_previousCubes.Count > 0) {
			_previousCubes[0].GetComponent<GridCubeScript>().FadeOut();
			_previousCubes.RemoveAt(0);
		}
		
		if (_previousCubes.Contains(cube)) {	
			_previousCubes.Remove(cube);
		}

		cube.GetComponent<GridCubeScript>().SetActive();
		_previousCubes.Add(cube);
	}
	
	public void ChangeGridColor(Color color) {	
		// Starting from the material's present tint lets a call made mid-fade continue without a
		// jump; the target alpha is always 0.05.
		_currentColor = GridMaterial.GetColor("_TintColor");
		_nextColor = new Color(color.r, color.g, color.b, 0.05f);
		
		_colorProgress = 0.0f;
		_isChangingColor = true;
	}
}
