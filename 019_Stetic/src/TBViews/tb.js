// Helpers shared by the TestBuilder views: HTML escaping and form parts whose edits go to the view model.
function esc(value) {
    return String(value === null || value === undefined ? '' : value)
        .replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;').replace(/"/g, '&quot;').replace(/'/g, '&#39;');
}

function q(text) { return esc(JSON.stringify(text)); }

// A text box bound to path; after the set, an optional method of the same view model is called.
function textField(label, path, after) {
    var onchange = 'spinnaker.set(' + q(path) + ', this.value)' + (after ? ';spinnaker.call(' + q(after) + ')' : '');
    return '<div class="row"><label>' + esc(label) + '</label><input value="' + esc(spinnaker.get(path)) + '" onchange="' + onchange + '"></div>';
}

function checkField(label, path, after) {
    var onchange = 'spinnaker.set(' + q(path) + ', this.checked)' + (after ? ';spinnaker.call(' + q(after) + ')' : '');
    return '<div class="row"><label>' + esc(label) + '</label><input type="checkbox"' + (spinnaker.get(path) ? ' checked' : '') + ' onchange="' + onchange + '"></div>';
}

// A list of {Key, Value} pairs (or a dictionary, which arrives as an object); the chosen Key (or
// Value, with byValue) goes to method.
function choiceField(label, list, selected, method, byValue) {
    if (list && !Array.isArray(list)) {
        list = Object.keys(list).map(function (key) { return { Key: key, Value: list[key] }; });
    }
    var html = '<div class="row"><label>' + esc(label) + '</label><select onchange="spinnaker.call(' + q(method) + ', this.value)">';
    (list || []).forEach(function (pair) {
        var sent = byValue ? pair.Value : pair.Key;
        html += '<option value="' + esc(sent) + '"' + (String(sent) === String(selected) || pair.Key === selected ? ' selected' : '') + '>' + esc(pair.Key) + '</option>';
    });
    return html + '</select></div>';
}

function button(text, method, arg) {
    return '<button onclick="spinnaker.call(' + q(method) + (arg === undefined ? '' : ', ' + q(String(arg))) + ')">' + esc(text) + '</button>';
}
