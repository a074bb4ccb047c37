/*
 * Shows either the opened or the closed mesh of a handle from a single retracted flag. The handle
 * starts not retracted in Awake and applies the inspector value whenever it is edited.
 */
using ELRENOR;
using UnityEngine;

public class RetractableHandle : ELRENORMono
{
	public GameObject openedMesh;
	public GameObject closedMesh;
	
	[SerializeField] private bool _retracted;
	
	private void Awake()
	{
		Retracted = false;
	}

	public bool Retracted
	{
		get { return _retracted; }
		set
		{
			_retracted = value;

			openedMesh.SetActive(!_retracted);
			closedMesh.SetActive(_retracted); 
		}
	}

	void OnValidate ()
	{
		Retracted = _retracted;
	}
}
