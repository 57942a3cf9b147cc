/*
 * Checks every frame whether its box collider touches the "Magnetic Field" layer. It keeps the
 * position of the field object it last entered and clears that position to null once contact ends,
 * so callers get no point while outside a field.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class MetalObject : MonoBehaviour
{
    private BoxCollider2D boxCollider;

    private int magneticFieldLayerMask;

    private bool isUnderMagneticField;
    private Vector2? fieldPoint;

    void Start()
    {
        boxCollider = GetComponent<BoxCollider2D>();
        magneticFieldLayerMask = LayerMask.GetMask("Magnetic Field");
    }

    void Update()
    {
        isUnderMagneticField = boxCollider.IsTouchingLayers(magneticFieldLayerMask);

        if (!isUnderMagneticField)
        {
            fieldPoint = null;
        }
    }

    public bool IsUnderMagneticField()
    {
        return isUnderMagneticField;
    }

    public Vector2? GetMagneticFieldTopCenterPoint()
    {
        return fieldPoint;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.name == Objects.MagneticField.Name)
        {
            fieldPoint = collision.transform.position;
        }
    }
}
