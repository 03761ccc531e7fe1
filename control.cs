/*
 * Declares a rate, a Point transform, and empty Start and Fire methods.
 */
using UnityEngine;
public class control : MonoBehaviour
{
    float rate;


    Transform Point; 

    void Start()
    {

    }
    void Fire()
    { 
    }
}
