using ELRENOR;
using UnityEngine;

//Normal proper service

public class Treatment : HeroService
{

}
